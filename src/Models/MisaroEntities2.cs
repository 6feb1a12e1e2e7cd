/*
 * Entity Framework 6 context over the Misaro database, with one DbSet per table or view, each read
 * and written through an entity class. The parameterless constructor takes its connection from the
 * configuration entry MisaroEntities2. OnModelCreating shapes the model before first use: table
 * names stay as the class names, and each entity's key is found by reflection, not by attributes.
 * Changes made through the sets reach the database only when SaveChanges is called.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Linq;

namespace CyveDex.Models
{
    public class MisaroEntities2 : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look the connection up only among the config file's connection
        /// strings, and it throws if no MisaroEntities2 entry exists there rather than falling back
        /// to a database chosen by convention.
        /// </summary>
        public MisaroEntities2()
            : base("name=MisaroEntities2")
        {
        }

        /// <summary>
        /// EF builds the model once per context type and caches it, so this runs once per
        /// application, not on every new context.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables and views are named as their classes; each key is the class's one non-nullable int.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // For each entity type, reflection picks the first property whose type is exactly int;
            // int? does not match, so a nullable foreign key such as CateFk is skipped and
            // Tbl_Product keys on ProductPk. A type with no plain int property makes First throw
            // InvalidOperationException while the model is built, so every class given a DbSet
            // here, views included, needs one.
            modelBuilder.Types().Configure(t => t.HasKey(t.ClrType.GetProperties().First(p => p.PropertyType == typeof(int)).Name));
        }

        /// <summary>
        /// The sets are virtual, so a derived context can replace them; DbContext fills in each
        /// settable DbSet property when the context is constructed.
        /// </summary>
        public virtual DbSet<PaymentMaster> PaymentMasters { get; set; }

        public virtual DbSet<ProductList> ProductLists { get; set; }

        public virtual DbSet<SupplierMaster> SupplierMasters { get; set; }

        public virtual DbSet<Tbl_Add_Fault> Tbl_Add_Fault { get; set; }

        public virtual DbSet<Tbl_Address> Tbl_Address { get; set; }

        public virtual DbSet<Tbl_AdminLogin> Tbl_AdminLogin { get; set; }

        public virtual DbSet<Tbl_AvailableProdQntt> Tbl_AvailableProdQntt { get; set; }

        public virtual DbSet<Tbl_Banner> Tbl_Banner { get; set; }

        public virtual DbSet<Tbl_BestDealBanner> Tbl_BestDealBanner { get; set; }

        public virtual DbSet<Tbl_BulkInstallmentAmount> Tbl_BulkInstallmentAmount { get; set; }

        public virtual DbSet<Tbl_BulkInvoiceMaster> Tbl_BulkInvoiceMaster { get; set; }

        public virtual DbSet<Tbl_BulkProductMaster> Tbl_BulkProductMaster { get; set; }

        public virtual DbSet<Tbl_CartAndWishList> Tbl_CartAndWishList { get; set; }

        public virtual DbSet<Tbl_ContactUs> Tbl_ContactUs { get; set; }

        public virtual DbSet<Tbl_DeliveryManMaster> Tbl_DeliveryManMaster { get; set; }

        public virtual DbSet<Tbl_DiscountBanner> Tbl_DiscountBanner { get; set; }

        public virtual DbSet<Tbl_Distributor> Tbl_Distributor { get; set; }

        public virtual DbSet<Tbl_Order> Tbl_Order { get; set; }

        public virtual DbSet<Tbl_PRoductOrderFromSupplier> Tbl_PRoductOrderFromSupplier { get; set; }

        public virtual DbSet<Tbl_Product> Tbl_Product { get; set; }

        public virtual DbSet<Tbl_ProductCategory> Tbl_ProductCategory { get; set; }

        public virtual DbSet<Tbl_ProductMultipleImages> Tbl_ProductMultipleImages { get; set; }

        public virtual DbSet<Tbl_PromoCode> Tbl_PromoCode { get; set; }

        public virtual DbSet<Tbl_PurchaseExpenses> Tbl_PurchaseExpenses { get; set; }

        public virtual DbSet<Tbl_RecieveProdOrderMastre> Tbl_RecieveProdOrderMastre { get; set; }

        public virtual DbSet<Tbl_Referral> Tbl_Referral { get; set; }

        public virtual DbSet<Tbl_Register_Complain_Master> Tbl_Register_Complain_Master { get; set; }

        public virtual DbSet<Tbl_Registration> Tbl_Registration { get; set; }

        public virtual DbSet<Tbl_RetunProduct> Tbl_RetunProduct { get; set; }

        public virtual DbSet<Tbl_ReturnBulkProductQuantity> Tbl_ReturnBulkProductQuantity { get; set; }

        public virtual DbSet<Tbl_SaleExpenses> Tbl_SaleExpenses { get; set; }

        public virtual DbSet<Tbl_SenBUlkProductQuantity> Tbl_SenBUlkProductQuantity { get; set; }

        public virtual DbSet<Tbl_SuppliearPaidMaster> Tbl_SuppliearPaidMaster { get; set; }

        public virtual DbSet<Tbl_UsePromoCode> Tbl_UsePromoCode { get; set; }

        /// <summary>
        /// The VW, View_, Vw and vw_ sets map database views by the same conventions; EF sees no
        /// difference from a table, so each is keyed on its first plain int like any table.
        /// </summary>
        public virtual DbSet<VWAvialProduct> VWAvialProducts { get; set; }

        public virtual DbSet<VWBulkInvoiceMaster> VWBulkInvoiceMasters { get; set; }

        public virtual DbSet<VWBulkProdMaster> VWBulkProdMasters { get; set; }

        public virtual DbSet<VWOrderProductMaster> VWOrderProductMasters { get; set; }

        public virtual DbSet<VWProductComplainMaster> VWProductComplainMasters { get; set; }

        public virtual DbSet<VWRecieveOrderSuppier> VWRecieveOrderSuppiers { get; set; }

        public virtual DbSet<VWSupplierPayMaster> VWSupplierPayMasters { get; set; }

        public virtual DbSet<View_CartAndWishList> View_CartAndWishList { get; set; }

        public virtual DbSet<View_OrderList> View_OrderList { get; set; }

        public virtual DbSet<View_Referrals> View_Referrals { get; set; }

        public virtual DbSet<VwOrderProdFromSupplierMaster> VwOrderProdFromSupplierMasters { get; set; }

        public virtual DbSet<VwProductComFault> VwProductComFaults { get; set; }

        public virtual DbSet<VwReturnBukProduct> VwReturnBukProducts { get; set; }

        /// <summary>
        /// With pluralizing off, the class name is used as the table name exactly as written, so
        /// its lower-case t must match the database's table name wherever the server compares table
        /// names case-sensitively.
        /// </summary>
        public virtual DbSet<tbl_OrderProduct> tbl_OrderProduct { get; set; }

        public virtual DbSet<vw_Fund2_master> vw_Fund2_master { get; set; }

        public virtual DbSet<vw_Purchase_expenses_master> vw_Purchase_expenses_master { get; set; }

        public virtual DbSet<vw_Sale_expenses_master> vw_Sale_expenses_master { get; set; }
    }
}
