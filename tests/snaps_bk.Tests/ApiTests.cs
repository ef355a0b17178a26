/*
 * Integration tests that drive the HTTP API through an in-memory client and check sales, invoices,
 * reports and settings end to end. Each test posts data under its own user id and reads it back
 * through the same endpoints, so no test clears the database. Helpers build items, post a sale
 * expecting 201, and append the userId query value the controllers read. One test writes Products
 * rows directly with Dapper.
 */
using System.Net.Http.Json;
using Dapper;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using snaps_bk.Data;
using snaps_bk.Models;
using static System.Net.HttpStatusCode;

namespace snaps_bk.Tests
{
    // The real Program against the MariaDB of setup-db.sh; each test is a new user.
    public class ApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// Kept for its service provider, which the low-stock test uses to reach the app's
        /// configuration.
        /// </summary>
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;
        /// <summary>
        /// xUnit builds a new class instance for each test while sharing the factory. This
        /// initializer therefore gives every test a fresh user over the same server and database.
        /// </summary>
        private readonly Guid _userId = Guid.NewGuid();
        /// <summary>
        /// One product id for every Pen item in a test, so repeated Pen lines count as the same
        /// product in the top-selling report.
        /// </summary>
        private readonly Guid _pen = Guid.NewGuid();

        /// <summary>
        /// One record for the columns of every report. A test reads only the fields its report
        /// fills, and absent columns deserialize to zero or null.
        /// </summary>
        private record Row(Guid Id, string? Name, string? ProductName, int SalesCount, int TotalSales, int TotalQuantity,
            decimal TotalAmount, decimal PaidAmount, decimal UnpaidAmount);

        public ApiTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
        }

        private SaleItem Item(int quantity, decimal price, string productName = "Pen")
        {
            // Any other name gets a fresh product id, so two Ink lines would be two different
            // products.
            return new SaleItem { ProductId = productName == "Pen" ? _pen : Guid.NewGuid(), ProductName = productName, Quantity = quantity, Price = price };
        }

        private async Task<Guid> PostSaleAsync(params SaleItem[] items)
        {
            // TotalAmount is the sum of quantity times price, e.g. 3 × 2.5 + 1 × 4 = 11.5 for the
            // first test's first sale.
            var response = await _client.PostAsJsonAsync("/api/sales", new Sale { UserId = _userId, CustomerName = "Ann", CustomerPhone = "555",
                Status = "New", TotalAmount = items.Sum(i => i.Quantity * i.Price), Items = items.ToList() });
            Assert.Equal(Created, response.StatusCode);
            // The Id is read from the response body, where the server put the Guid it assigned.
            return (await response.Content.ReadFromJsonAsync<Sale>())!.Id!.Value;
        }

        private string Url(string path, Guid? userId = null)
        {
            // Picks & when the path already has a query. For example, sales becomes
            // /api/sales?userId=…, while sales-by-date?startDate=… gets &userId=… appended. A null
            // userId means the test's own user.
            return $"/api/{path}{(path.Contains('?') ? '&' : '?')}userId={userId ?? _userId}";
        }

        private async Task<T> GetAsync<T>(string path)
        {
            // GetFromJsonAsync throws on a non-success status, so tests that expect 404 call
            // _client directly.
            return (await _client.GetFromJsonAsync<T>(Url(path)))!;
        }

        [Fact]
        public async Task RecordSale_SavesItemsAndNumbersInvoicesPerUser()
        {
            var first = await PostSaleAsync(Item(3, 2.5m), Item(1, 4m, "Ink"));
            var second = await PostSaleAsync(Item(1, 2.5m));

            var sale = await GetAsync<Sale>($"sales/{first}");
            // The user is new, so per-user invoice numbering gives 1 for this sale and 2 for the
            // next.
            Assert.Equal(("1", 11.5m), (sale.InvoiceNumber, sale.TotalAmount));
            // Sorted because the order items come back in is not asserted.
            Assert.Equal(["Ink", "Pen"], sale.Items!.Select(i => i.ProductName).Order());
            Assert.All(sale.Items!, i => Assert.Equal(first, i.SaleId));
            Assert.Equal("2", (await GetAsync<Sale>($"sales/{second}")).InvoiceNumber);
        }

        [Fact]
        public async Task RecordSale_WithoutCustomerName_Returns400()
        {
            // An anonymous object, so CustomerName is absent from the JSON rather than set to
            // something.
            var response = await _client.PostAsJsonAsync("/api/sales", new { UserId = _userId, CustomerPhone = "555", Status = "New" });

            Assert.Equal(BadRequest, response.StatusCode);
            Assert.Empty(await GetAsync<List<Sale>>("sales"));
        }

        [Fact]
        public async Task ListSales_GivesTodaysSalesOfThatUser()
        {
            var id = await PostSaleAsync(Item(1, 2m));

            Assert.Equal(id, Assert.Single(await GetAsync<List<Sale>>("sales")).Id);
        }

        [Fact]
        public async Task GetSale_OfAnotherUser_Returns404()
        {
            var id = await PostSaleAsync(Item(1, 2m));

            // Same sale under a different userId: both the sale and its invoice must answer 404.
            Assert.Equal(NotFound, (await _client.GetAsync(Url($"sales/{id}", Guid.NewGuid()))).StatusCode);
            Assert.Equal(NotFound, (await _client.GetAsync(Url($"sales/{id}/invoice", Guid.NewGuid()))).StatusCode);
        }

        [Fact]
        public async Task Invoice_CarriesItemsAndTheBusinessDetails()
        {
            // Settings are posted first so the invoice has business details to carry.
            await _client.PostAsJsonAsync("/api/settings", new UserSettings { UserId = _userId, BusinessName = "Corner Shop" });
            var invoice = await GetAsync<Invoice>($"sales/{await PostSaleAsync(Item(2, 3m))}/invoice");

            Assert.Equal("Corner Shop", invoice.Company!.BusinessName);
            Assert.Equal(2, Assert.Single(invoice.Items!).Quantity);
        }

        [Fact]
        public async Task UpdateSale_ReplacesFieldsAndItems_OnlyForItsOwner()
        {
            var id = await PostSaleAsync(Item(1, 2m), Item(1, 4m, "Ink"));
            var sale = await GetAsync<Sale>($"sales/{id}");
            sale.CustomerName = "Bob";
            sale.Items = [Item(5, 1m, "Pad")];

            Assert.Equal(NoContent, (await _client.PutAsJsonAsync($"/api/sales/{id}", sale)).StatusCode);
            // An update with no items must still succeed; the final check shows it left the Pad
            // line in place.
            sale.Items = null;
            Assert.Equal(NoContent, (await _client.PutAsJsonAsync($"/api/sales/{id}", sale)).StatusCode);
            // An update under another user's id; its status is not checked, only that Bob and Pad
            // survive it.
            sale.UserId = Guid.NewGuid();
            sale.CustomerName = "Eve";
            await _client.PutAsJsonAsync($"/api/sales/{id}", sale);

            var updated = await GetAsync<Sale>($"sales/{id}");
            Assert.Equal(("Bob", "Pad"), (updated.CustomerName, Assert.Single(updated.Items!).ProductName));
        }

        [Fact]
        public async Task DeleteSale_RemovesIt_OnlyForItsOwner()
        {
            var id = await PostSaleAsync(Item(1, 2m));

            // The controller answers 204 either way, so the sale is read back to show it still has
            // its item.
            await _client.DeleteAsync(Url($"sales/{id}", Guid.NewGuid()));
            Assert.Single((await GetAsync<Sale>($"sales/{id}")).Items!);
            Assert.Equal(NoContent, (await _client.DeleteAsync(Url($"sales/{id}"))).StatusCode);
            Assert.Equal(NotFound, (await _client.GetAsync(Url($"sales/{id}"))).StatusCode);
        }

        [Fact]
        public async Task MarkPaid_SetsStatus_And404ForAnUnknownSale()
        {
            var id = await PostSaleAsync(Item(1, 2m));

            Assert.Equal(NoContent, (await _client.PutAsync(Url($"sales/{id}/paid"), null)).StatusCode);
            Assert.Equal("Paid", (await GetAsync<Sale>($"sales/{id}")).Status);
            // A random id changes no rows, so the controller answers 404.
            Assert.Equal(NotFound, (await _client.PutAsync(Url($"sales/{Guid.NewGuid()}/paid"), null)).StatusCode);
        }

        [Fact]
        public async Task SalesByDate_GivesARowADayWithinTheRange()
        {
            await PostSaleAsync(Item(1, 2m));
            await PostSaleAsync(Item(2, 2m));
            // Dates are sent as yyyy-MM-dd from the local clock, and the two sales total 1 × 2 + 2
            // × 2 = 6.
            var today = DateTime.Today.ToString("yyyy-MM-dd");
            var yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");

            var row = Assert.Single(await GetAsync<List<Row>>($"reports/sales-by-date?startDate={today}&endDate={today}"));
            Assert.Equal((2, 6m), (row.SalesCount, row.TotalAmount));
            // Yesterday has no sales for this new user, so the report returns no row at all rather
            // than a zero row.
            Assert.Empty(await GetAsync<List<Row>>($"reports/sales-by-date?startDate={yesterday}&endDate={yesterday}"));
        }

        [Fact]
        public async Task TopSellingProducts_AreOrderedByQuantitySold()
        {
            await PostSaleAsync(Item(2, 1m), Item(3, 5m, "Ink"));
            await PostSaleAsync(Item(2, 1m));

            var rows = await GetAsync<List<Row>>("reports/top-selling-products");
            // Pen sold 2 + 2 = 4 and Ink 3, so Pen comes first; Ink's amount is 3 × 5 = 15.
            Assert.Equal(["Pen", "Ink"], rows.Select(r => r.ProductName));
            Assert.Equal((4, 15m), (rows[0].TotalQuantity, rows[1].TotalAmount));
        }

        [Fact]
        public async Task UnpaidSales_LeaveOutPaidOnes()
        {
            // The first sale is marked paid at once, leaving only the second unpaid.
            await _client.PutAsync(Url($"sales/{await PostSaleAsync(Item(1, 2m))}/paid"), null);
            var unpaid = await PostSaleAsync(Item(1, 2m));

            Assert.Equal(unpaid, Assert.Single(await GetAsync<List<Row>>("reports/unpaid-sales")).Id);
        }

        [Fact]
        public async Task Summary_SplitsPaidAndUnpaidAmounts()
        {
            await _client.PutAsync(Url($"sales/{await PostSaleAsync(Item(1, 2m))}/paid"), null);
            await PostSaleAsync(Item(1, 5m));

            var row = Assert.Single(await GetAsync<List<Row>>("reports/summary"));
            // Two sales totalling 2 + 5 = 7, split into 2 paid and 5 unpaid.
            Assert.Equal((2, 7m, 2m, 5m), (row.TotalSales, row.TotalAmount, row.PaidAmount, row.UnpaidAmount));
        }

        [Fact]
        public async Task LowStockProducts_AreThoseAtOrBelowTheirThreshold()
        {
            // Uses the app's own connection string. Dapper runs the insert once for each element
            // of the sequence.
            using var db = DbFactory.Create(_factory.Services.GetRequiredService<IConfiguration>());
            await db.ExecuteAsync("INSERT INTO Products (Id, UserId, Name, Price, Stock, LowStockThreshold) VALUES (@Id, @UserId, @Name, 1, @Stock, 5)",
                new[] { ("Ink", 5), ("Pad", 6) }.Select(p => new { Id = Guid.NewGuid(), UserId = _userId, Name = p.Item1, Stock = p.Item2 }));

            // Both rows have threshold 5. Ink at stock 5 is included because the limit is
            // inclusive, while Pad at 6 is not.
            Assert.Equal("Ink", Assert.Single(await GetAsync<List<Row>>("reports/low-stock-products")).Name);
        }

        [Fact]
        public async Task AddSettings_ThenGetThem_And404ForAUserWithNone()
        {
            // A new user has no settings yet, so GET must answer 404 before the POST.
            Assert.Equal(NotFound, (await _client.GetAsync(Url("settings"))).StatusCode);
            var response = await _client.PostAsJsonAsync("/api/settings", new UserSettings { UserId = _userId, BusinessName = "Corner Shop", DarkMode = true });
            Assert.Equal(Created, response.StatusCode);

            var settings = await GetAsync<UserSettings>("settings");
            Assert.Equal((await response.Content.ReadFromJsonAsync<UserSettings>())!.Id, settings.Id);
            Assert.Equal(("Corner Shop", true), (settings.BusinessName, settings.DarkMode));
        }

        [Fact]
        public async Task UpdateSettings_ChangesThatUsersRow()
        {
            await _client.PostAsJsonAsync("/api/settings", new UserSettings { UserId = _userId, BusinessName = "Corner Shop" });

            Assert.Equal(NoContent, (await _client.PutAsJsonAsync("/api/settings", new UserSettings { UserId = _userId, Theme = "blue" })).StatusCode);
            var settings = await GetAsync<UserSettings>("settings");
            // BusinessName was left out of the PUT body and comes back null, so an update replaces
            // the whole row. The cast gives the tuple's null a type.
            Assert.Equal(((string?)null, "blue"), (settings.BusinessName, settings.Theme));
        }
    }
}
