-- Tables and stored procedures of snaps_bk; loaded by setup-db.sh, safe to load again.
-- Column names are the models' property names; ids are CHAR(36), which MySql.Data reads as Guid.

CREATE TABLE IF NOT EXISTS Settings (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UserId CHAR(36) NOT NULL,
    FullName VARCHAR(200),
    Mobile VARCHAR(50),
    BusinessName VARCHAR(200),
    BusinessAddress VARCHAR(500),
    BusinessEmail VARCHAR(200),
    PrimaryMobile VARCHAR(50),
    AlternetMobile VARCHAR(50),
    CurrencySymbol VARCHAR(10),
    Theme VARCHAR(50),
    TimeZone VARCHAR(100),
    DarkMode BOOLEAN NOT NULL DEFAULT FALSE,
    KEY (UserId)
);

CREATE TABLE IF NOT EXISTS Sales (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UserId CHAR(36) NOT NULL,
    CompanyId CHAR(36),
    InvoiceNumber VARCHAR(50),
    CustomerName VARCHAR(200) NOT NULL,
    CustomerPhone VARCHAR(50) NOT NULL,
    Date DATETIME,
    CreatedAt DATETIME NOT NULL,
    Status VARCHAR(50) NOT NULL,
    TotalAmount DECIMAL(18,2) NOT NULL,
    UNIQUE KEY (UserId, InvoiceNumber)
);

CREATE TABLE IF NOT EXISTS SaleItems (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    SaleId CHAR(36) NOT NULL,
    ProductId CHAR(36) NOT NULL,
    ProductName VARCHAR(200) NOT NULL,
    Quantity INT NOT NULL,
    Price DECIMAL(18,2) NOT NULL,
    KEY (SaleId)
);

CREATE TABLE IF NOT EXISTS Products (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    UserId CHAR(36) NOT NULL,
    Name VARCHAR(200) NOT NULL,
    Description VARCHAR(1000),
    SKU VARCHAR(100),
    Price DECIMAL(18,2) NOT NULL,
    Stock INT NOT NULL,
    LowStockThreshold INT NOT NULL DEFAULT 10,
    CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    KEY (UserId)
);

DELIMITER //

CREATE OR REPLACE PROCEDURE sp_GetTodaySalesByUser(userId CHAR(36))
BEGIN
    SELECT * FROM Sales s WHERE s.UserId = userId AND DATE(s.CreatedAt) = CURDATE() ORDER BY s.CreatedAt;
END //

-- The sale header alone, with the user's next invoice number; returns that number.
CREATE OR REPLACE PROCEDURE sp_CreateSaleWithInvoiceUniquePerUser(p_userId CHAR(36), p_saleId CHAR(36),
    p_customerName VARCHAR(200), p_customerPhone VARCHAR(50), p_status VARCHAR(50), p_totalAmount DECIMAL(18,2))
BEGIN
    DECLARE v_invoice VARCHAR(50);
    SELECT COALESCE(MAX(CAST(InvoiceNumber AS UNSIGNED)), 0) + 1 INTO v_invoice FROM Sales WHERE UserId = p_userId;
    INSERT INTO Sales (Id, UserId, CompanyId, InvoiceNumber, CustomerName, CustomerPhone, Date, CreatedAt, Status, TotalAmount)
    VALUES (p_saleId, p_userId, (SELECT Id FROM Settings WHERE UserId = p_userId LIMIT 1), v_invoice,
        p_customerName, p_customerPhone, NOW(), NOW(), p_status, p_totalAmount);
    SELECT v_invoice AS InvoiceNumber;
END //

-- The header and the items of p_items_json in one transaction; returns the invoice number.
CREATE OR REPLACE PROCEDURE sp_AddSaleWithItems(p_userId CHAR(36), p_saleId CHAR(36), p_customerName VARCHAR(200),
    p_customerPhone VARCHAR(50), p_status VARCHAR(50), p_totalAmount DECIMAL(18,2), p_items_json LONGTEXT)
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION
    BEGIN
        ROLLBACK;
        RESIGNAL;
    END;
    START TRANSACTION;
    CALL sp_CreateSaleWithInvoiceUniquePerUser(p_userId, p_saleId, p_customerName, p_customerPhone, p_status, p_totalAmount);
    INSERT INTO SaleItems (Id, SaleId, ProductId, ProductName, Quantity, Price)
    SELECT UUID(), p_saleId, j.ProductId, j.ProductName, j.Quantity, j.Price
    FROM JSON_TABLE(p_items_json, '$[*]' COLUMNS (ProductId CHAR(36) PATH '$.ProductId',
        ProductName VARCHAR(200) PATH '$.ProductName', Quantity INT PATH '$.Quantity', Price DECIMAL(18,2) PATH '$.Price')) j;
    COMMIT;
END //

CREATE OR REPLACE PROCEDURE sp_GetSalesByDate(userId CHAR(36), startDate DATE, endDate DATE)
BEGIN
    SELECT DATE(s.Date) AS SaleDate, COUNT(*) AS SalesCount, SUM(s.TotalAmount) AS TotalAmount
    FROM Sales s WHERE s.UserId = userId AND DATE(s.Date) BETWEEN startDate AND endDate
    GROUP BY DATE(s.Date) ORDER BY SaleDate;
END //

CREATE OR REPLACE PROCEDURE sp_GetTopSellingProducts(userId CHAR(36))
BEGIN
    SELECT i.ProductId, MAX(i.ProductName) AS ProductName, SUM(i.Quantity) AS TotalQuantity, SUM(i.Quantity * i.Price) AS TotalAmount
    FROM SaleItems i JOIN Sales s ON s.Id = i.SaleId WHERE s.UserId = userId
    GROUP BY i.ProductId ORDER BY TotalQuantity DESC;
END //

CREATE OR REPLACE PROCEDURE sp_GetUnpaidSales(userId CHAR(36))
BEGIN
    SELECT * FROM Sales s WHERE s.UserId = userId AND s.Status <> 'Paid' ORDER BY s.CreatedAt;
END //

CREATE OR REPLACE PROCEDURE sp_GetReportSummary(p_userId VARCHAR(36))
BEGIN
    SELECT COUNT(*) AS TotalSales, COALESCE(SUM(TotalAmount), 0) AS TotalAmount,
        COALESCE(SUM(CASE WHEN Status = 'Paid' THEN TotalAmount END), 0) AS PaidAmount,
        COALESCE(SUM(CASE WHEN Status <> 'Paid' THEN TotalAmount END), 0) AS UnpaidAmount
    FROM Sales WHERE UserId = p_userId;
END //

CREATE OR REPLACE PROCEDURE sp_GetLowStockProducts(p_userId VARCHAR(36))
BEGIN
    SELECT * FROM Products WHERE UserId = p_userId AND Stock <= LowStockThreshold ORDER BY Stock;
END //

CREATE OR REPLACE PROCEDURE sp_AddSettings(p_id CHAR(36), p_userId CHAR(36), p_fullName VARCHAR(200), p_mobile VARCHAR(50),
    p_businessName VARCHAR(200), p_businessAddress VARCHAR(500), p_businessEmail VARCHAR(200), p_primaryMobile VARCHAR(50),
    p_alterNetMobile VARCHAR(50), p_currencySymbol VARCHAR(10), p_theme VARCHAR(50), p_timeZone VARCHAR(100), p_darkMode BOOLEAN)
BEGIN
    INSERT INTO Settings (Id, UserId, FullName, Mobile, BusinessName, BusinessAddress, BusinessEmail, PrimaryMobile,
        AlternetMobile, CurrencySymbol, Theme, TimeZone, DarkMode)
    VALUES (p_id, p_userId, p_fullName, p_mobile, p_businessName, p_businessAddress, p_businessEmail, p_primaryMobile,
        p_alterNetMobile, p_currencySymbol, p_theme, p_timeZone, p_darkMode);
END //

CREATE OR REPLACE PROCEDURE sp_UpdateSettings(p_userId CHAR(36), p_fullName VARCHAR(200), p_mobile VARCHAR(50),
    p_businessName VARCHAR(200), p_businessAddress VARCHAR(500), p_businessEmail VARCHAR(200), p_primaryMobile VARCHAR(50),
    p_alterNetMobile VARCHAR(50), p_currencySymbol VARCHAR(10), p_theme VARCHAR(50), p_timeZone VARCHAR(100), p_darkMode BOOLEAN)
BEGIN
    UPDATE Settings SET FullName = p_fullName, Mobile = p_mobile, BusinessName = p_businessName,
        BusinessAddress = p_businessAddress, BusinessEmail = p_businessEmail, PrimaryMobile = p_primaryMobile,
        AlternetMobile = p_alterNetMobile, CurrencySymbol = p_currencySymbol, Theme = p_theme, TimeZone = p_timeZone,
        DarkMode = p_darkMode
    WHERE UserId = p_userId;
END //

DELIMITER ;
