-- Misaro Grocery: database schema for MariaDB 10.11 (database `misaro`).
-- Loaded by scripts/start.sh on every start:
--   mariadb --socket=.data/mysqld.sock misaro < src/App_Data/Misaro.sql
-- Loading it again does no harm: tables are CREATE TABLE IF NOT EXISTS (an
-- existing table and its rows are left alone), views are CREATE OR REPLACE,
-- and the seed rows are inserted only when missing.
--
-- Staff logins seeded at the end (Home/AdminLogin: pick the role, enter the
-- e-mail as the user id, and the password):
--   Role (AdminType)     E-mail (user id)         Password
--   Admin                admin@misaro.local       admin123
--   Finance Manager      finance@misaro.local     finance123
--   Inventory Manager    inventory@misaro.local   inventory123
--   CRM Manager          crm@misaro.local         crm123
--   Admin Head           head@misaro.local        head123
--
-- Names: each table and view is named as its class in src/Models and
-- has exactly that class's properties as columns (same spelling and case);
-- the key is the class's one non-nullable int. Types: int? -> INT,
-- double? -> DOUBLE, bool? -> TINYINT(1), DateTime? -> DATETIME,
-- string -> VARCHAR(500), or LONGTEXT for descriptions, remarks and addresses.

SET NAMES utf8mb4;

-- ---------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS `PaymentMaster` (
  `paypk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `amount` DOUBLE NULL,
  `amountfigure` VARCHAR(500) NULL,
  `cdate` DATETIME NULL,
  `chequeno` VARCHAR(500) NULL,
  `cust_FK` INT NULL,
  `DistFk` INT NULL,
  `fund_type` VARCHAR(500) NULL,
  `FundMaster` VARCHAR(500) NULL,
  `FundMasterFk` INT NULL,
  `order_no` INT NULL,
  `PayMode` VARCHAR(500) NULL,
  `transactid` VARCHAR(500) NULL,
  `transferdate` DATETIME NULL,
  KEY `ix_PaymentMaster_cust_FK` (`cust_FK`),
  KEY `ix_PaymentMaster_DistFk` (`DistFk`),
  KEY `ix_PaymentMaster_FundMasterFk` (`FundMasterFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `SupplierMaster` (
  `supplierpk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `cdate` DATETIME NULL,
  `isactive` TINYINT(1) NULL,
  `supplieraddress` LONGTEXT NULL,
  `suppliermobile` VARCHAR(500) NULL,
  `suppliername` VARCHAR(500) NULL,
  `supplierremark` LONGTEXT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Add_Fault` (
  `FaultPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `cdate` DATETIME NULL,
  `faultDes` LONGTEXT NULL,
  `IsActive` TINYINT(1) NULL,
  `MasterFk` INT NULL,
  `MasterType` VARCHAR(500) NULL,
  KEY `ix_Tbl_Add_Fault_MasterFk` (`MasterFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Address` (
  `AddPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `City` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `District` VARCHAR(500) NULL,
  `HouseNo` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `IsDefault` TINYINT(1) NULL,
  `Locality` VARCHAR(500) NULL,
  `Pincode` VARCHAR(500) NULL,
  `UserFk` INT NULL,
  KEY `ix_Tbl_Address_UserFk` (`UserFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_AdminLogin` (
  `AdminIdPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `AdminType` VARCHAR(500) NULL,
  `Email` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `Name` VARCHAR(500) NULL,
  `Password` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_AvailableProdQntt` (
  `availPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `availQntt` INT NULL,
  `cdate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  `minQntt` INT NULL,
  `orderBy` VARCHAR(500) NULL,
  `orderMasterFk` INT NULL,
  `productFk` INT NULL,
  KEY `ix_Tbl_AvailableProdQntt_orderMasterFk` (`orderMasterFk`),
  KEY `ix_Tbl_AvailableProdQntt_productFk` (`productFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Banner` (
  `BannerPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `BannerActive` TINYINT(1) NULL,
  `BannerImage` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `Description` LONGTEXT NULL,
  `IsActive` TINYINT(1) NULL,
  `Title` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_BestDealBanner` (
  `BDBPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `ActiveBanner` TINYINT(1) NULL,
  `BannerImage` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  `Title` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_BulkInstallmentAmount` (
  `InstallPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `amount` DOUBLE NULL,
  `bulkFk` INT NULL,
  `cdate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  `payType` VARCHAR(500) NULL,
  `userFk` INT NULL,
  KEY `ix_Tbl_BulkInstallmentAmount_bulkFk` (`bulkFk`),
  KEY `ix_Tbl_BulkInstallmentAmount_userFk` (`userFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_BulkInvoiceMaster` (
  `BulkPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `advancePay` DOUBLE NULL,
  `cDate` DATETIME NULL,
  `CompleteImage` VARCHAR(500) NULL,
  `DeliverDate` DATETIME NULL,
  `DeliveryFk` INT NULL,
  `DistFk` INT NULL,
  `DistributorFk` INT NULL,
  `Invoice` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `IsOrderByDistributor` TINYINT(1) NULL,
  `isSeen` TINYINT(1) NULL,
  `isTransferFromInventory` VARCHAR(500) NULL,
  `OrderFrom` VARCHAR(500) NULL,
  `OrderNo` INT NULL,
  `percentage` DOUBLE NULL,
  `recieveDate` DATETIME NULL,
  `RemainPay` DOUBLE NULL,
  `remarks` LONGTEXT NULL,
  `Status` VARCHAR(500) NULL,
  `TaxType` VARCHAR(500) NULL,
  `TotalPrice` DOUBLE NULL,
  `UserPk` INT NULL,
  KEY `ix_Tbl_BulkInvoiceMaster_DeliveryFk` (`DeliveryFk`),
  KEY `ix_Tbl_BulkInvoiceMaster_DistFk` (`DistFk`),
  KEY `ix_Tbl_BulkInvoiceMaster_DistributorFk` (`DistributorFk`),
  KEY `ix_Tbl_BulkInvoiceMaster_OrderNo` (`OrderNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_BulkProductMaster` (
  `BukProd_Pk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `bulkFk` INT NULL,
  `cdate` DATETIME NULL,
  `distFk` INT NULL,
  `isaCative` TINYINT(1) NULL,
  `orderQntt` INT NULL,
  `PriceOfSingle` DOUBLE NULL,
  `prodFk` INT NULL,
  `recieveQntt` INT NULL,
  `remailQntt` INT NULL,
  `ReplaceQntt` INT NULL,
  `sendQntt` INT NULL,
  `userFk` INT NULL,
  KEY `ix_Tbl_BulkProductMaster_bulkFk` (`bulkFk`),
  KEY `ix_Tbl_BulkProductMaster_distFk` (`distFk`),
  KEY `ix_Tbl_BulkProductMaster_prodFk` (`prodFk`),
  KEY `ix_Tbl_BulkProductMaster_userFk` (`userFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_CartAndWishList` (
  `CartWishPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CartDate` DATETIME NULL,
  `IsCart` TINYINT(1) NULL,
  `IsOrdered` TINYINT(1) NULL,
  `IsWish` TINYINT(1) NULL,
  `ProductFk` INT NULL,
  `Quantity` INT NULL,
  `UserFk` INT NULL,
  `WishDate` DATETIME NULL,
  KEY `ix_Tbl_CartAndWishList_ProductFk` (`ProductFk`),
  KEY `ix_Tbl_CartAndWishList_UserFk` (`UserFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_ContactUs` (
  `ContactPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CreatedDate` DATETIME NULL,
  `Email` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `Message` LONGTEXT NULL,
  `Name` VARCHAR(500) NULL,
  `PhoneNo` VARCHAR(500) NULL,
  `Subject` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_DeliveryManMaster` (
  `DeliveryManPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `cdate` DATETIME NULL,
  `DelAddrs` LONGTEXT NULL,
  `delEmail` VARCHAR(500) NULL,
  `DeliveryManName` VARCHAR(500) NULL,
  `delpass` VARCHAR(500) NULL,
  `DelPhone` VARCHAR(500) NULL,
  `DelProfile` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_DiscountBanner` (
  `DBannerPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `BannerActive` TINYINT(1) NULL,
  `BannerImage` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `Description` LONGTEXT NULL,
  `Discount` DOUBLE NULL,
  `IsActive` TINYINT(1) NULL,
  `Title` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Distributor` (
  `dist_pk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `AddressofDist` LONGTEXT NULL,
  `Cdate` DATETIME NULL,
  `contactNoofDist` VARCHAR(500) NULL,
  `emailOfDist` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `nameOfDist` VARCHAR(500) NULL,
  `passwordOfDist` VARCHAR(500) NULL,
  `ProfileOfDist` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Order` (
  `OrderPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `City` VARCHAR(500) NULL,
  `CompleteImage` VARCHAR(500) NULL,
  `CompleteOrderDate` DATETIME NULL,
  `CouponCodeName` VARCHAR(500) NULL,
  `CouponDiscountPrice` INT NULL,
  `DeliveryDate` DATETIME NULL,
  `DeliveryFk` INT NULL,
  `Disctrict` VARCHAR(500) NULL,
  `Feedback` LONGTEXT NULL,
  `HouseNo` VARCHAR(500) NULL,
  `Invoice` VARCHAR(500) NULL,
  `IsSeen` TINYINT(1) NULL,
  `isTransferFromInventory` VARCHAR(500) NULL,
  `Locality` VARCHAR(500) NULL,
  `OrderDate` DATETIME NULL,
  `OrderNo` INT NULL,
  `OrderQuantity` INT NULL,
  `OrderStatus` VARCHAR(500) NULL,
  `OrdRemark` LONGTEXT NULL,
  `PaymentDate` DATETIME NULL,
  `PaymentMethod` VARCHAR(500) NULL,
  `PaymentStatus` VARCHAR(500) NULL,
  `Pincode` VARCHAR(500) NULL,
  `ProductFk` INT NULL,
  `ProductPrice` DOUBLE NULL,
  `ProductTaxPrice` DOUBLE NULL,
  `Rating` INT NULL,
  `ReturnAndChangeReasion` LONGTEXT NULL,
  `ReturnDate` DATETIME NULL,
  `ReturnStatus` VARCHAR(500) NULL,
  `TaxPersent` DOUBLE NULL,
  `TaxtType` VARCHAR(500) NULL,
  `TomorrowCompleteDateHours` INT NULL,
  `UserFk` INT NULL,
  KEY `ix_Tbl_Order_DeliveryFk` (`DeliveryFk`),
  KEY `ix_Tbl_Order_OrderNo` (`OrderNo`),
  KEY `ix_Tbl_Order_ProductFk` (`ProductFk`),
  KEY `ix_Tbl_Order_UserFk` (`UserFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_PRoductOrderFromSupplier` (
  `OrderSuplierProPK` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Avial_qntt` INT NULL,
  `IsActive` TINYINT(1) NULL,
  `OrderDate` DATETIME NULL,
  `OrderFk` INT NULL,
  `OrderNOs` INT NULL,
  `OrderQuantity` INT NULL,
  `prodfk` INT NULL,
  `RecieveDate` DATETIME NULL,
  `RecieveQuantity` INT NULL,
  `RemindQuantity` INT NULL,
  `Returndate` DATETIME NULL,
  `ReturnQuantity` INT NULL,
  KEY `ix_Tbl_PRoductOrderFromSupplier_OrderFk` (`OrderFk`),
  KEY `ix_Tbl_PRoductOrderFromSupplier_OrderNOs` (`OrderNOs`),
  KEY `ix_Tbl_PRoductOrderFromSupplier_prodfk` (`prodfk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Product` (
  `ProductPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CateFk` INT NULL,
  `CreatedDate` DATETIME NULL,
  `Description` LONGTEXT NULL,
  `Discount` DOUBLE NULL,
  `IsActive` TINYINT(1) NULL,
  `IsBestDealProduct` TINYINT(1) NULL,
  `IsHotProduct` TINYINT(1) NULL,
  `IsTopProduct` TINYINT(1) NULL,
  `Price` DOUBLE NULL,
  `ProductImage` VARCHAR(500) NULL,
  `ProductName` VARCHAR(500) NULL,
  `Quantity` INT NULL,
  KEY `ix_Tbl_Product_CateFk` (`CateFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_ProductCategory` (
  `CatePk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CategoryName` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `Description` LONGTEXT NULL,
  `IsActive` TINYINT(1) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_ProductMultipleImages` (
  `PMIPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CreatedDate` DATETIME NULL,
  `Image1` VARCHAR(500) NULL,
  `Image2` VARCHAR(500) NULL,
  `Image3` VARCHAR(500) NULL,
  `Image4` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `ProductFk` INT NULL,
  KEY `ix_Tbl_ProductMultipleImages_ProductFk` (`ProductFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_PromoCode` (
  `PromoPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CreatedDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  `PromoDescription` LONGTEXT NULL,
  `PromoName` VARCHAR(500) NULL,
  `PromoPrice` INT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_PurchaseExpenses` (
  `PurchaseExpensePk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `cdate` DATETIME NULL,
  `customerFk` INT NULL,
  `ExAmount` DOUBLE NULL,
  `ExpenseType` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `MasterBy` VARCHAR(500) NULL,
  `MasterFk` INT NULL,
  `orderNo` INT NULL,
  `Remark` LONGTEXT NULL,
  `supllierFk` INT NULL,
  KEY `ix_Tbl_PurchaseExpenses_customerFk` (`customerFk`),
  KEY `ix_Tbl_PurchaseExpenses_MasterFk` (`MasterFk`),
  KEY `ix_Tbl_PurchaseExpenses_supllierFk` (`supllierFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_RecieveProdOrderMastre` (
  `prodOrder_PK` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `IsActive` TINYINT(1) NULL,
  `orderFk` INT NULL,
  `prodFk` INT NULL,
  `ProdOrderNo` INT NULL,
  `recieveDate` DATETIME NULL,
  `recieveQntt` INT NULL,
  KEY `ix_Tbl_RecieveProdOrderMastre_orderFk` (`orderFk`),
  KEY `ix_Tbl_RecieveProdOrderMastre_prodFk` (`prodFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Referral` (
  `RefPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `CreatedDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  `Name` VARCHAR(500) NULL,
  `PhoneNo` VARCHAR(500) NULL,
  `UserFk` INT NULL,
  KEY `ix_Tbl_Referral_UserFk` (`UserFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Register_Complain_Master` (
  `Complain_Pk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `AllFaults` LONGTEXT NULL,
  `CloasingRemaark` LONGTEXT NULL,
  `ClosingDate` DATETIME NULL,
  `ComplainDate` DATETIME NULL,
  `complainNo` INT NULL,
  `completeImage` VARCHAR(500) NULL,
  `damageQntt` INT NULL,
  `DeliverDate` DATETIME NULL,
  `DeliverUserFk` INT NULL,
  `Description` LONGTEXT NULL,
  `IsAsctive` TINYINT(1) NULL,
  `IsForward` TINYINT(1) NULL,
  `isTransferFromInventory` VARCHAR(500) NULL,
  `MasterFk` INT NULL,
  `MasterType` VARCHAR(500) NULL,
  `OrderType` VARCHAR(500) NULL,
  `OtpOfOrder` VARCHAR(500) NULL,
  `prodfk` INT NULL,
  `ProOrderNO` INT NULL,
  `Status` VARCHAR(500) NULL,
  `userFk` INT NULL,
  KEY `ix_Tbl_Register_Complain_Master_DeliverUserFk` (`DeliverUserFk`),
  KEY `ix_Tbl_Register_Complain_Master_MasterFk` (`MasterFk`),
  KEY `ix_Tbl_Register_Complain_Master_prodfk` (`prodfk`),
  KEY `ix_Tbl_Register_Complain_Master_ProOrderNO` (`ProOrderNO`),
  KEY `ix_Tbl_Register_Complain_Master_userFk` (`userFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_Registration` (
  `UID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `City` VARCHAR(500) NULL,
  `CreatedDate` DATETIME NULL,
  `District` VARCHAR(500) NULL,
  `Email` VARCHAR(500) NULL,
  `HouseNo` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `Locality` VARCHAR(500) NULL,
  `Name` VARCHAR(500) NULL,
  `Password` VARCHAR(500) NULL,
  `PhoneNo` VARCHAR(500) NULL,
  `PinCode` VARCHAR(500) NULL,
  `Profile` VARCHAR(500) NULL,
  `uniqId` VARCHAR(500) NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_RetunProduct` (
  `ReturnOrderPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `IsAvtive` TINYINT(1) NULL,
  `OrderFk` INT NULL,
  `ProductFk` INT NULL,
  `ReturnDate` DATETIME NULL,
  `ReturnStatus` VARCHAR(500) NULL,
  `UserFk` INT NULL,
  KEY `ix_Tbl_RetunProduct_OrderFk` (`OrderFk`),
  KEY `ix_Tbl_RetunProduct_ProductFk` (`ProductFk`),
  KEY `ix_Tbl_RetunProduct_UserFk` (`UserFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_ReturnBulkProductQuantity` (
  `returnPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `bulkFk` INT NULL,
  `bulkProdFK` INT NULL,
  `OrderBY` VARCHAR(500) NULL,
  `OrderMasterFk` INT NULL,
  `productfk` INT NULL,
  `retquantities` INT NULL,
  `retrunDate` DATETIME NULL,
  `userfk` INT NULL,
  KEY `ix_Tbl_ReturnBulkProductQuantity_bulkFk` (`bulkFk`),
  KEY `ix_Tbl_ReturnBulkProductQuantity_bulkProdFK` (`bulkProdFK`),
  KEY `ix_Tbl_ReturnBulkProductQuantity_OrderMasterFk` (`OrderMasterFk`),
  KEY `ix_Tbl_ReturnBulkProductQuantity_productfk` (`productfk`),
  KEY `ix_Tbl_ReturnBulkProductQuantity_userfk` (`userfk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_SaleExpenses` (
  `SaleExPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `supplierFk` INT NULL,
  `customerFk` INT NULL,
  `OrderNos` INT NULL,
  `masterFk` INT NULL,
  `MasterBy` VARCHAR(500) NULL,
  `ExpenseType` VARCHAR(500) NULL,
  `ExAmounts` DOUBLE NULL,
  `Remark` LONGTEXT NULL,
  `cDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  KEY `ix_Tbl_SaleExpenses_supplierFk` (`supplierFk`),
  KEY `ix_Tbl_SaleExpenses_customerFk` (`customerFk`),
  KEY `ix_Tbl_SaleExpenses_masterFk` (`masterFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_SenBUlkProductQuantity` (
  `senPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `userFk` INT NULL,
  `bulkFk` INT NULL,
  `bulkProdFk` INT NULL,
  `OrderBy` VARCHAR(500) NULL,
  `OrderMasterFk` INT NULL,
  `productfk` INT NULL,
  `sendquntity` INT NULL,
  `sendDate` DATETIME NULL,
  KEY `ix_Tbl_SenBUlkProductQuantity_userFk` (`userFk`),
  KEY `ix_Tbl_SenBUlkProductQuantity_bulkFk` (`bulkFk`),
  KEY `ix_Tbl_SenBUlkProductQuantity_bulkProdFk` (`bulkProdFk`),
  KEY `ix_Tbl_SenBUlkProductQuantity_OrderMasterFk` (`OrderMasterFk`),
  KEY `ix_Tbl_SenBUlkProductQuantity_productfk` (`productfk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_SuppliearPaidMaster` (
  `supPayPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `SuppliearFk` INT NULL,
  `Amount` DOUBLE NULL,
  `PayMode` VARCHAR(500) NULL,
  `transactioNo` VARCHAR(500) NULL,
  `cheqNo` VARCHAR(500) NULL,
  `Desription` LONGTEXT NULL,
  `PayDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  KEY `ix_Tbl_SuppliearPaidMaster_SuppliearFk` (`SuppliearFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `Tbl_UsePromoCode` (
  `UPCPk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `UserFk` INT NULL,
  `PromoFk` INT NULL,
  `IsUsePromo` TINYINT(1) NULL,
  `CreatedDate` DATETIME NULL,
  `IsActive` TINYINT(1) NULL,
  KEY `ix_Tbl_UsePromoCode_UserFk` (`UserFk`),
  KEY `ix_Tbl_UsePromoCode_PromoFk` (`PromoFk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

CREATE TABLE IF NOT EXISTS `tbl_OrderProduct` (
  `Oerder_pk` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Amount` DOUBLE NULL,
  `Invoice` VARCHAR(500) NULL,
  `InvoiceDoc` VARCHAR(500) NULL,
  `IsActive` TINYINT(1) NULL,
  `Order_date` DATETIME NULL,
  `OrderBY` VARCHAR(500) NULL,
  `Recieve_date` DATETIME NULL,
  `Return_date` DATETIME NULL,
  `Status` VARCHAR(500) NULL,
  `SupOrderNo` INT NULL,
  `Supp_fk` INT NULL,
  `TaxOfOrder` DOUBLE NULL,
  KEY `ix_tbl_OrderProduct_SupOrderNo` (`SupOrderNo`),
  KEY `ix_tbl_OrderProduct_Supp_fk` (`Supp_fk`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;

-- ---------------------------------------------------------------------------
-- Views. Each returns exactly the columns of its class in src/Models;
-- its key (the class's one non-nullable int) is the primary key of the main
-- table, so it is never NULL and never repeated: every other table is joined
-- on its primary key (LEFT JOIN, so the main row shows while the other row is
-- missing), and a customer's address is one row picked by a subquery.
-- ---------------------------------------------------------------------------

-- ProductList: Tbl_Product + its category name.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `ProductList` AS
SELECT p.`ProductPk`, p.`CreatedDate`, p.`IsActive`, p.`IsBestDealProduct`, p.`IsHotProduct`, p.`IsTopProduct`,
       p.`CateFk`, p.`Description`, p.`Discount`, p.`Price`, p.`ProductImage`, p.`ProductName`, p.`Quantity`,
       c.`CategoryName`
FROM `Tbl_Product` p
LEFT JOIN `Tbl_ProductCategory` c ON c.`CatePk` = p.`CateFk`;

-- View_CartAndWishList: cart/wish-list line + product; TotalNoOfProduct is the
-- product's stock (Tbl_Product.Quantity, kept in step with the admin stock).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `View_CartAndWishList` AS
SELECT p.`ProductImage`, p.`ProductName`, p.`Price`, p.`Discount`, p.`Quantity` AS `TotalNoOfProduct`,
       w.`Quantity`, w.`IsCart`, w.`CartDate`, w.`IsWish`, w.`WishDate`, w.`CartWishPk`, w.`UserFk`, w.`ProductFk`
FROM `Tbl_CartAndWishList` w
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = w.`ProductFk`;

-- View_OrderList: one row per Tbl_Order line (the order keeps its own copy of
-- the delivery address) + product + customer + delivery man (once assigned).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `View_OrderList` AS
SELECT o.`OrderPk`, o.`UserFk`, o.`OrderNo`, o.`ProductFk`, o.`DeliveryFk`, o.`DeliveryDate`, o.`ProductPrice`,
       o.`CouponCodeName`, o.`PaymentStatus`, o.`CouponDiscountPrice`, o.`PaymentMethod`, o.`OrderDate`,
       o.`CompleteOrderDate`, o.`PaymentDate`, o.`Rating`, o.`Feedback`, o.`HouseNo`, o.`Locality`, o.`Disctrict`,
       o.`City`, o.`Pincode`, o.`ReturnDate`, o.`TomorrowCompleteDateHours`, o.`ReturnStatus`,
       o.`ReturnAndChangeReasion`, o.`OrderStatus`, o.`OrderQuantity`, o.`Invoice`, o.`OrdRemark`, o.`IsSeen`,
       o.`CompleteImage`, o.`isTransferFromInventory`,
       p.`ProductImage`, p.`ProductName`, p.`ProductPk`,
       r.`UID`, r.`Name`, r.`PhoneNo`, r.`uniqId`,
       d.`DeliveryManName`, d.`delEmail`, d.`DelPhone`,
       o.`TaxtType`, o.`TaxPersent`, o.`ProductTaxPrice`
FROM `Tbl_Order` o
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = o.`ProductFk`
LEFT JOIN `Tbl_Registration` r ON r.`UID` = o.`UserFk`
LEFT JOIN `Tbl_DeliveryManMaster` d ON d.`DeliveryManPk` = o.`DeliveryFk`;

-- View_Referrals: referral (Name, PhoneNo of the person referred) + UserName of
-- the customer who referred them.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `View_Referrals` AS
SELECT r.`Name` AS `UserName`, f.`RefPk`, f.`UserFk`, f.`Name`, f.`PhoneNo`, f.`CreatedDate`, f.`IsActive`
FROM `Tbl_Referral` f
LEFT JOIN `Tbl_Registration` r ON r.`UID` = f.`UserFk`;

-- VWAvialProduct: stock row (admin's or a distributor's, by orderBy/orderMasterFk) + product.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWAvialProduct` AS
SELECT a.`availPk`, a.`productFk`, a.`orderBy`, a.`orderMasterFk`, a.`minQntt`, a.`availQntt`, a.`cdate`, a.`IsActive`,
       p.`ProductName`, p.`ProductImage`
FROM `Tbl_AvailableProdQntt` a
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = a.`productFk`;

-- VWBulkInvoiceMaster: bulk invoice + customer (UserPk) with the customer's
-- address (the default active Tbl_Address, else the latest active one, else
-- the address kept on Tbl_Registration) + the distributor assigned to serve it
-- (DistributorFk: nameOfDist, emailOfDist, contactNoofDist) + the distributor
-- who ordered stock from the admin (DistFk: distCust*) + delivery man.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWBulkInvoiceMaster` AS
SELECT b.`BulkPk`, b.`UserPk`, b.`DistFk`, b.`DeliveryFk`, b.`DistributorFk`, b.`OrderFrom`, b.`OrderNo`, b.`Invoice`,
       b.`TotalPrice`, b.`advancePay`, b.`RemainPay`, b.`Status`, b.`IsActive`, b.`DeliverDate`, b.`cDate`,
       b.`recieveDate`, b.`remarks`, b.`isSeen`, b.`CompleteImage`, b.`isTransferFromInventory`,
       r.`Name`, r.`PhoneNo`, r.`uniqId`, r.`Email`,
       COALESCE(a.`District`, r.`District`) AS `District`,
       COALESCE(a.`City`, r.`City`) AS `City`,
       COALESCE(a.`Pincode`, r.`PinCode`) AS `PinCode`,
       COALESCE(a.`HouseNo`, r.`HouseNo`) AS `HouseNo`,
       COALESCE(a.`Locality`, r.`Locality`) AS `Locality`,
       d.`nameOfDist`, d.`emailOfDist`, d.`contactNoofDist`,
       m.`DeliveryManName`, m.`delEmail`, m.`DelPhone`,
       dc.`nameOfDist` AS `distCustname`, dc.`emailOfDist` AS `distcustEmail`, dc.`contactNoofDist` AS `distCustPhone`,
       b.`TaxType`, b.`percentage`, dc.`AddressofDist` AS `distCustAdd`, b.`IsOrderByDistributor`
FROM `Tbl_BulkInvoiceMaster` b
LEFT JOIN `Tbl_Registration` r ON r.`UID` = b.`UserPk`
LEFT JOIN `Tbl_Address` a ON a.`AddPk` = (
    SELECT a2.`AddPk` FROM `Tbl_Address` a2
    WHERE a2.`UserFk` = b.`UserPk` AND a2.`IsActive` = 1
    ORDER BY a2.`IsDefault` DESC, a2.`AddPk` DESC LIMIT 1)
LEFT JOIN `Tbl_Distributor` d ON d.`dist_pk` = b.`DistributorFk`
LEFT JOIN `Tbl_Distributor` dc ON dc.`dist_pk` = b.`DistFk`
LEFT JOIN `Tbl_DeliveryManMaster` m ON m.`DeliveryManPk` = b.`DeliveryFk`;

-- VWBulkProdMaster: bulk line + customer (userFk) + product + distributor (distFk).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWBulkProdMaster` AS
SELECT l.`BukProd_Pk`, l.`prodFk`, l.`userFk`, l.`bulkFk`, l.`orderQntt`, l.`PriceOfSingle`, l.`sendQntt`,
       l.`recieveQntt`, l.`remailQntt`, l.`ReplaceQntt`, l.`isaCative`, l.`cdate`,
       r.`Name`, r.`uniqId`, r.`PhoneNo`, p.`ProductName`,
       l.`distFk`, d.`nameOfDist`, d.`emailOfDist`, d.`contactNoofDist`
FROM `Tbl_BulkProductMaster` l
LEFT JOIN `Tbl_Registration` r ON r.`UID` = l.`userFk`
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = l.`prodFk`
LEFT JOIN `Tbl_Distributor` d ON d.`dist_pk` = l.`distFk`;

-- VwBulkTotalSendProduct (no DbSet uses it): bulk line + total sent
-- (Tbl_SenBUlkProductQuantity.bulkProdFk) and returned
-- (Tbl_ReturnBulkProductQuantity.bulkProdFK) for that line, with the latest dates.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VwBulkTotalSendProduct` AS
SELECT l.`BukProd_Pk`, l.`prodFk`, l.`userFk`, l.`bulkFk`, l.`orderQntt`, l.`PriceOfSingle`, l.`sendQntt`,
       l.`recieveQntt`, l.`remailQntt`, l.`ReplaceQntt`, l.`isaCative`, l.`cdate`,
       (SELECT CAST(SUM(s.`sendquntity`) AS INT) FROM `Tbl_SenBUlkProductQuantity` s WHERE s.`bulkProdFk` = l.`BukProd_Pk`) AS `sendquntity`,
       (SELECT MAX(s.`sendDate`) FROM `Tbl_SenBUlkProductQuantity` s WHERE s.`bulkProdFk` = l.`BukProd_Pk`) AS `sendDate`,
       (SELECT CAST(SUM(t.`retquantities`) AS INT) FROM `Tbl_ReturnBulkProductQuantity` t WHERE t.`bulkProdFK` = l.`BukProd_Pk`) AS `retquantities`,
       (SELECT MAX(t.`retrunDate`) FROM `Tbl_ReturnBulkProductQuantity` t WHERE t.`bulkProdFK` = l.`BukProd_Pk`) AS `retrunDate`
FROM `Tbl_BulkProductMaster` l;

-- VWOrderProductMaster: purchase order to a supplier + supplier. The table has
-- no OrderMasterFk (nothing sets or reads it), so the view returns NULL there.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWOrderProductMaster` AS
SELECT o.`Oerder_pk`, o.`Supp_fk`, o.`SupOrderNo`, o.`Amount`, o.`OrderBY`, CAST(NULL AS INT) AS `OrderMasterFk`,
       o.`Status`, o.`Invoice`, o.`Order_date`, o.`Recieve_date`, o.`Return_date`, o.`IsActive`, o.`InvoiceDoc`,
       o.`TaxOfOrder`, s.`supplierpk`, s.`suppliername`
FROM `tbl_OrderProduct` o
LEFT JOIN `SupplierMaster` s ON s.`supplierpk` = o.`Supp_fk`;

-- VWProductComplainMaster: complaint + customer (userFk) with the address
-- picked as in VWBulkInvoiceMaster + product + distributor (when MasterType is
-- 'Distributor', MasterFk is a Tbl_Distributor key) + delivery man (DeliverUserFk).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWProductComplainMaster` AS
SELECT c.`Complain_Pk`, c.`complainNo`, c.`userFk`, c.`ProOrderNO`, c.`prodfk`, c.`damageQntt`, c.`OtpOfOrder`,
       c.`DeliverUserFk`, c.`DeliverDate`, c.`AllFaults`, c.`Description`, c.`MasterFk`, c.`MasterType`, c.`OrderType`,
       c.`Status`, c.`CloasingRemaark`, c.`ComplainDate`, c.`ClosingDate`, c.`IsAsctive`, c.`IsForward`,
       c.`completeImage`, c.`isTransferFromInventory`,
       r.`Name`, r.`uniqId`, r.`PhoneNo`,
       COALESCE(a.`District`, r.`District`) AS `District`,
       COALESCE(a.`City`, r.`City`) AS `City`,
       COALESCE(a.`Locality`, r.`Locality`) AS `Locality`,
       COALESCE(a.`HouseNo`, r.`HouseNo`) AS `HouseNo`,
       COALESCE(a.`Pincode`, r.`PinCode`) AS `PinCode`,
       p.`ProductName`, d.`nameOfDist`, d.`emailOfDist`,
       m.`DeliveryManName`, m.`delEmail`, m.`DelPhone`
FROM `Tbl_Register_Complain_Master` c
LEFT JOIN `Tbl_Registration` r ON r.`UID` = c.`userFk`
LEFT JOIN `Tbl_Address` a ON a.`AddPk` = (
    SELECT a2.`AddPk` FROM `Tbl_Address` a2
    WHERE a2.`UserFk` = c.`userFk` AND a2.`IsActive` = 1
    ORDER BY a2.`IsDefault` DESC, a2.`AddPk` DESC LIMIT 1)
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = c.`prodfk`
LEFT JOIN `Tbl_Distributor` d ON c.`MasterType` = 'Distributor' AND d.`dist_pk` = c.`MasterFk`
LEFT JOIN `Tbl_DeliveryManMaster` m ON m.`DeliveryManPk` = c.`DeliverUserFk`;

-- VWRecieveOrderSuppier: goods received against a supplier order + product.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWRecieveOrderSuppier` AS
SELECT g.`prodOrder_PK`, g.`orderFk`, g.`ProdOrderNo`, g.`prodFk`, g.`recieveQntt`, g.`recieveDate`, g.`IsActive`,
       p.`ProductName`
FROM `Tbl_RecieveProdOrderMastre` g
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = g.`prodFk`;

-- VWSupplierPayMaster: payment to a supplier + supplier.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VWSupplierPayMaster` AS
SELECT sp.`supPayPk`, sp.`SuppliearFk`, sp.`Amount`, sp.`PayMode`, sp.`transactioNo`, sp.`cheqNo`, sp.`Desription`,
       sp.`PayDate`, sp.`IsActive`, s.`suppliername`, s.`suppliermobile`
FROM `Tbl_SuppliearPaidMaster` sp
LEFT JOIN `SupplierMaster` s ON s.`supplierpk` = sp.`SuppliearFk`;

-- VwOrderProdFromSupplierMaster: product line of a supplier order + product.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VwOrderProdFromSupplierMaster` AS
SELECT f.`OrderSuplierProPK`, f.`OrderFk`, f.`OrderNOs`, f.`prodfk`, f.`OrderQuantity`, f.`RecieveQuantity`,
       f.`ReturnQuantity`, f.`RemindQuantity`, f.`Returndate`, f.`RecieveDate`, f.`OrderDate`, f.`IsActive`,
       p.`ProductName`, p.`ProductImage`, f.`Avial_qntt`
FROM `Tbl_PRoductOrderFromSupplier` f
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = f.`prodfk`;

-- VwProductComFault: the faults registered with a complaint. The code keeps
-- them on the complaint itself (Tbl_Register_Complain_Master.AllFaults), so
-- this is one row per complaint: RegisComPk = ComplainFk = Complain_Pk.
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VwProductComFault` AS
SELECT c.`Complain_Pk` AS `RegisComPk`, c.`Complain_Pk` AS `ComplainFk`, c.`userFk` AS `Userfk`,
       c.`prodfk` AS `ProductFk`, c.`AllFaults` AS `Fault`, c.`Description`, c.`ComplainDate` AS `cdate`,
       c.`IsAsctive` AS `IsActive`, p.`ProductName`
FROM `Tbl_Register_Complain_Master` c
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = c.`prodfk`;

-- VwReturnBukProduct: returned bulk quantity + customer (userfk) + product
-- (productfk) + bulk invoice (bulkFk: OrderNo, Invoice).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `VwReturnBukProduct` AS
SELECT t.`returnPk`, t.`userfk`, t.`productfk`, t.`bulkFk`, t.`OrderMasterFk`, t.`OrderBY`, t.`bulkProdFK`,
       t.`retquantities`, t.`retrunDate`, r.`Name`, r.`uniqId`, r.`PhoneNo`, p.`ProductName`, b.`OrderNo`, b.`Invoice`
FROM `Tbl_ReturnBulkProductQuantity` t
LEFT JOIN `Tbl_Registration` r ON r.`UID` = t.`userfk`
LEFT JOIN `Tbl_Product` p ON p.`ProductPk` = t.`productfk`
LEFT JOIN `Tbl_BulkInvoiceMaster` b ON b.`BulkPk` = t.`bulkFk`;

-- vw_Fund2_master: fund received + customer (cust_FK: Name, uniqId) +
-- distributor (DistFk: CustDistName, emailCustDist, CustDistContact).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `vw_Fund2_master` AS
SELECT f.`paypk`, f.`PayMode`, f.`order_no`, f.`cust_FK`, f.`FundMasterFk`, f.`FundMaster`, f.`chequeno`, f.`amount`,
       f.`transactid`, f.`amountfigure`, f.`fund_type`, f.`transferdate`, f.`cdate`,
       r.`Name`, r.`uniqId`, f.`DistFk`,
       d.`nameOfDist` AS `CustDistName`, d.`emailOfDist` AS `emailCustDist`, d.`contactNoofDist` AS `CustDistContact`
FROM `PaymentMaster` f
LEFT JOIN `Tbl_Registration` r ON r.`UID` = f.`cust_FK`
LEFT JOIN `Tbl_Distributor` d ON d.`dist_pk` = f.`DistFk`;

-- vw_Purchase_expenses_master: purchase expense + supplier (supllierFk).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `vw_Purchase_expenses_master` AS
SELECT e.`PurchaseExpensePk`, e.`orderNo`, e.`customerFk`, e.`supllierFk`, e.`MasterFk`, e.`MasterBy`, e.`ExpenseType`,
       e.`ExAmount`, e.`Remark`, e.`cdate`, e.`IsActive`, s.`suppliername`, s.`suppliermobile`
FROM `Tbl_PurchaseExpenses` e
LEFT JOIN `SupplierMaster` s ON s.`supplierpk` = e.`supllierFk`;

-- vw_Sale_expenses_master: sale expense + customer (customerFk: Name, uniqId).
CREATE OR REPLACE SQL SECURITY INVOKER VIEW `vw_Sale_expenses_master` AS
SELECT e.`SaleExPk`, e.`supplierFk`, e.`customerFk`, e.`OrderNos`, e.`masterFk`, e.`MasterBy`, e.`ExpenseType`,
       e.`ExAmounts`, e.`Remark`, e.`cDate`, e.`IsActive`, r.`Name`, r.`uniqId`
FROM `Tbl_SaleExpenses` e
LEFT JOIN `Tbl_Registration` r ON r.`UID` = e.`customerFk`;

-- ---------------------------------------------------------------------------
-- Seed rows: one staff login per AdminType that Home/AdminLogin accepts. The
-- action compares Email (the "UserId" field), Password (plain text),
-- IsActive = 1 and AdminType. On a fresh database the Admin gets AdminIdPk 1.
-- ---------------------------------------------------------------------------
INSERT INTO `Tbl_AdminLogin` (`AdminType`, `Email`, `IsActive`, `Name`, `Password`)
SELECT 'Admin', 'admin@misaro.local', 1, 'Admin', 'admin123' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM `Tbl_AdminLogin` WHERE `Email` = 'admin@misaro.local' AND `AdminType` = 'Admin');

INSERT INTO `Tbl_AdminLogin` (`AdminType`, `Email`, `IsActive`, `Name`, `Password`)
SELECT 'Finance Manager', 'finance@misaro.local', 1, 'Finance Manager', 'finance123' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM `Tbl_AdminLogin` WHERE `Email` = 'finance@misaro.local' AND `AdminType` = 'Finance Manager');

INSERT INTO `Tbl_AdminLogin` (`AdminType`, `Email`, `IsActive`, `Name`, `Password`)
SELECT 'Inventory Manager', 'inventory@misaro.local', 1, 'Inventory Manager', 'inventory123' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM `Tbl_AdminLogin` WHERE `Email` = 'inventory@misaro.local' AND `AdminType` = 'Inventory Manager');

INSERT INTO `Tbl_AdminLogin` (`AdminType`, `Email`, `IsActive`, `Name`, `Password`)
SELECT 'CRM Manager', 'crm@misaro.local', 1, 'CRM Manager', 'crm123' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM `Tbl_AdminLogin` WHERE `Email` = 'crm@misaro.local' AND `AdminType` = 'CRM Manager');

INSERT INTO `Tbl_AdminLogin` (`AdminType`, `Email`, `IsActive`, `Name`, `Password`)
SELECT 'Admin Head', 'head@misaro.local', 1, 'Admin Head', 'head123' FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM `Tbl_AdminLogin` WHERE `Email` = 'head@misaro.local' AND `AdminType` = 'Admin Head');
