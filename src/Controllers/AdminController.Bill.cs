/*
 * Renders an invoice page for either a single order or a bulk invoice, picking the path by whether
 * bulk has a value. Each path loads its own order or bulk rows, the customer's default active
 * address and active registration record, and hands them to the view through ViewBag. Each path
 * then builds a text summary of invoice number, tax at 18% and grand total. It encodes that text
 * as a 250x250 QR code and stores the PNG bytes in ViewBag.sec for the view to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using CyveDex.Models;
using ZXing;
using ZXing.QrCode;
using System.Data;
using System.Web.Configuration;
using System.Data.Entity;
using System.IO;
using System.Drawing;

namespace CyveDex.Controllers
{
    public partial class AdminController : Controller
    {
        public ActionResult Bill(int? ViewOrderNo, int? bulk, int? user)
        {
            // Requests without a UserName in session are sent to the admin login before any
            // database work.
            if (Session["UserName"] == null) return RedirectToAction("AdminLogin", "Home");
            byte[] qrCode;
            // Loaded up front but only read by the single-order path below; every line of one
            // order shares the same OrderNo.
            List<View_OrderList> orderLines = db.View_OrderList.Where(x => x.OrderNo == ViewOrderNo).ToList();
            // Loaded up front but only read by the bulk path below.
            var bulkInvoices = db.VWBulkInvoiceMasters.Where(x => x.IsActive == true && x.BulkPk == bulk).ToList();

            // The two branches test opposite conditions on bulk, so exactly one runs and each sets
            // ViewBag.sec.
            if (!bulk.HasValue)
            {
                // The first line of the order supplies the header fields, such as the invoice
                // number and the user key.
                var OrdLst = orderLines.Where(x => x.OrderNo == ViewOrderNo).FirstOrDefault();
                int UserId = Int32.Parse(OrdLst.UserFk.ToString());

                ViewBag.sdata = OrdLst;

                var OrdLst2 = orderLines.Where(x => x.OrderNo == ViewOrderNo).ToList();
                ViewBag.OrderListByOrderNo = OrdLst2;
                // SingleOrDefault yields null when the user has no active default address and
                // throws if more than one matches.
                var Address = db.Tbl_Address.Where(x => x.IsDefault == true && x.IsActive == true && x.UserFk == UserId).SingleOrDefault();
                ViewBag.DeliveryAddress = Address;
                var UserDetial = db.Tbl_Registration.Where(x => x.UID == UserId && x.IsActive == true).SingleOrDefault();
                ViewBag.UserDetial = UserDetial;

                // Sums price times quantity over every line of the order, so lines of 2 x 300 and
                // 1 x 400 give 1000.
                double? subtotal = orderLines.Sum(x => x.ProductPrice * x.OrderQuantity);
                double percentage = 0.18;

                // At 18%, a subtotal of 1000 gives 180 tax, and the QR text then shows a total of
                // 1180.
                double? taxamount = subtotal * percentage;
                ViewBag.totaltax = taxamount;

                //***************************QRCODE GENERATION*******************************//

                int width = 250, height = 250, margin = 0;
                // Zero margin means the code fills the whole 250x250 image with no quiet zone
                // added by the writer.
                var qrCodeWriter = new BarcodeWriterPixelData
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new QrCodeEncodingOptions
                    {
                        Height = height,
                        Width = width,
                        Margin = margin
                    }
                };
                string customText = " Sample Traders\n GSTIN : 00AAAAA0000A0Z0\n Invoice :" + OrdLst.Invoice + "\n Total tax: " + taxamount + "\n Total Amount: " + (subtotal + taxamount) + "";
                // Returns raw 32-bit pixel data instead of an image, so it is copied into a Bitmap
                // below.
                var pixelData = qrCodeWriter.Write(customText);

                // creating a bitmap from the raw pixel data; if only black and white colors are used it makes no difference                                                      // that the pixel data ist BRGA oriented and the bitmap is initialized with RGB                       
                using (var bitmap = new Bitmap(pixelData.Width, pixelData.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                using (var ms = new MemoryStream())
                {
                    // Locks the full image area for writing so the pixel buffer can be copied
                    // straight into the bitmap's memory.
                    var bitmapData = bitmap.LockBits(new Rectangle(0, 0, pixelData.Width, pixelData.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    try
                    {
                        // we assume that the row stride of the bitmap is aligned to 4 byte multiplied by the width of the image   
                        System.Runtime.InteropServices.Marshal.Copy(pixelData.Pixels, 0, bitmapData.Scan0, pixelData.Pixels.Length);
                    }
                    finally
                    {
                        // Unlocking in finally releases the bitmap even if the copy throws, and it
                        // has to happen before Save.
                        bitmap.UnlockBits(bitmapData);
                    }

                    // save to stream as PNG
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // The PNG bytes are what the view gets; the bitmap and stream are disposed
                    // when the using blocks end.
                    qrCode = ms.ToArray();
                    ViewBag.sec = qrCode;
                }

            }


            if (bulk.HasValue)
            {
                // Picks the one bulk header row matching the key; it supplies TotalPrice, Invoice
                // and the optional UserPk.
                var data1 = bulkInvoices.Where(x => x.IsActive == true && x.BulkPk == bulk).FirstOrDefault();

                // Product rows are matched on the header's BulkPk, which equals the requested bulk
                // key.
                var BulkprdtLst = db.VWBulkProdMasters.Where(x => x.isaCative == true && x.bulkFk == data1.BulkPk).ToList();
                ViewBag.OrderListByOrderNo2 = BulkprdtLst;
                ViewBag.sdata2 = data1;

                // A bulk invoice may have no linked user; then the address and user detail entries
                // stay unset in ViewBag.
                if (data1.UserPk.HasValue)
                {
                    var UserId = Convert.ToInt32(data1.UserPk);

                    var Address = db.Tbl_Address.Where(x => x.IsDefault == true && x.IsActive == true && x.UserFk == UserId).SingleOrDefault();
                    ViewBag.DeliveryAddress = Address;
                    var UserDetial = db.Tbl_Registration.Where(x => x.UID == UserId && x.IsActive == true).SingleOrDefault();
                    ViewBag.UserDetial = UserDetial;
                }

                //***************************QRCODE GENERATION*******************************//

                int width = 250, height = 250, margin = 0;
                var qrCodeWriter = new BarcodeWriterPixelData
                {
                    Format = BarcodeFormat.QR_CODE,
                    Options = new QrCodeEncodingOptions
                    {
                        Height = height,
                        Width = width,
                        Margin = margin
                    }
                };
                // Tax comes straight from the stored TotalPrice at 18%, so a total of 500 shows 90
                // tax.
                string customText = " Sample Traders\n GSTIN : 00AAAAA0000A0Z0\n Invoice :" + data1.Invoice + "\n Total tax: " + (data1.TotalPrice * 0.18) + "\n Total Amount: " + (data1.TotalPrice + (data1.TotalPrice * 0.18) + "");
                var pixelData = qrCodeWriter.Write(customText);

                // creating a bitmap from the raw pixel data; if only black and white colors are used it makes no difference                                                      // that the pixel data ist BRGA oriented and the bitmap is initialized with RGB                       
                using (var bitmap = new Bitmap(pixelData.Width, pixelData.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                using (var ms = new MemoryStream())
                {
                    var bitmapData = bitmap.LockBits(new Rectangle(0, 0, pixelData.Width, pixelData.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    try
                    {
                        // we assume that the row stride of the bitmap is aligned to 4 byte multiplied by the width of the image   
                        System.Runtime.InteropServices.Marshal.Copy(pixelData.Pixels, 0, bitmapData.Scan0, pixelData.Pixels.Length);
                    }
                    finally
                    {
                        bitmap.UnlockBits(bitmapData);
                    }

                    // save to stream as PNG
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    qrCode = ms.ToArray();
                    ViewBag.sec = qrCode;
                }
            }

            // The view reads whichever ViewBag entries the chosen path filled, plus ViewBag.sec in
            // both cases.
            return View();
        }
    }
}
