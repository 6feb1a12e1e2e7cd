/*
 * End-to-end account tests that drive the running site through HTTP: each test signs up or signs
 * in through real forms, then checks alert texts and page HTML and, where needed, rows read by
 * direct SQL. They cover customer sign-up, password, profile and addresses, referrals and contact
 * messages, the admin's distributor, delivery-man and supplier forms, and staff password changes
 * and sign-out. Each Site instance holds its own session, so a new Site() acts as a visitor who is
 * not signed in, and every check of refusal is paired with one of success.
 */
using System;
using System.Linq;
using Xunit;
using static CyveDex.Tests.Site;

namespace CyveDex.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Adds the current year and month as the Year and Month query values, so the filtered page
        /// must still list rows created during the test.
        /// </summary>
        static string Now(string path) => path + "?Year=" + DateTime.Now.Year + "&Month=" + DateTime.Now.Month;
        /// <summary>
        /// Each login uses a fresh Site, so the check never disturbs a session the test is still
        /// using; the role goes in the form's user field.
        /// </summary>
        static string StaffLogin(string role, string email, string password) => Alert(new Site().Post("/Home/AdminLogin", ("UserId", email), ("Password", password), ("user", role)));
        static string DistLogin(string email, string password) => Alert(new Site().Post("/Home/Distributor_Login", ("UserId", email), ("Password", password)));
        /// <summary>
        /// Address fields shared by the profile and address forms, with extra pairs appended, for
        /// example AddPk to name the address being edited.
        /// </summary>
        static (string, string)[] Address(string locality, params (string, string)[] more) =>
            new[] { ("HouseNo", "9"), ("Locality", locality), ("City", "Nashik"), ("District", "Nashik"), ("Pincode", "422001") }.Concat(more).ToArray();

        [Fact]
        public void CustomerRegistersSignsInChangesPasswordAndSignsOut()
        {
            var (site, uid, email) = AccountSteps.Customer("old123");
            // The greeting joins the three name parts posted at sign-up.
            Assert.Contains("Hello Test Q User", site.Get("/Home/Index"));
            // The change-password form carries the signed-in user's UID as a field value.
            Assert.Contains("value=\"" + uid + "\"", site.Get("/Home/ChangePassword"));
            Assert.Equal("Your Password Changed", Alert(site.Post("/Home/ChangePassword", ("UserId", uid.ToString()), ("Password2", "new123"))));
            Assert.Equal("Password Not Changed", Alert(new Site().Post("/Home/ChangePassword", ("UserId", uid.ToString()), ("Password2", "x")))); // only the signed-in user's own
            // After the change the old password must fail and the new one work for the same
            // account.
            Assert.Equal("Please check your Email and Password!", Alert(site.Post("/Home/UserLogin", ("Email", email), ("Password", "old123"))));
            Assert.Equal("Welcome to user zone", Alert(site.Post("/Home/UserLogin", ("Email", email), ("Password", "new123"))));
            // UserLogout ends the session, so the greeting must then be gone from the home page.
            Assert.Equal("Logout Successfully!", Alert(site.Get("/Home/UserLogout")));
            Assert.DoesNotContain("Hello Test", site.Get("/Home/Index"));
            // A registered e-mail is refused even with the other sign-up fields left out.
            Assert.Equal("Account! Allready existed", Alert(site.Post("/Home/LoginAndSignUp", ("Name", "A"), ("mName", "B"), ("lName", "C"), ("Email", email))));
            // A new e-mail without Name fails registration.
            Assert.Equal("Your registration failed!", Alert(site.Post("/Home/LoginAndSignUp", ("mName", "B"), ("lName", "C"), ("Email", Unique("x") + "@test.local"))));
            // UserId 0 names no account, so nothing changes even for a signed-in user.
            Assert.Equal("Password Not Changed", Alert(site.Post("/Home/ChangePassword", ("UserId", "0"), ("Password2", "x"))));
        }

        [Fact]
        public void CustomerEditsProfileAndManagesAddresses()
        {
            var (site, uid, email) = AccountSteps.Customer();
            var name = Unique("Name");
            // The picture is named after the unique name so the profile page can be checked for it
            // below.
            Assert.Equal("Profile Updated!", Alert(site.PostFiles("/Home/UserProfile", Address("ProfileLane", ("UserId", uid.ToString()), ("Name", name), ("Email", email)),
                ("Profile", name + ".png", Png()))));
            // Another customer's e-mail is refused; AccountSteps.Customer() creates that customer
            // inline.
            Assert.Equal("Email Id! Allready existed", Alert(site.Post("/Home/UserProfile", ("UserId", uid.ToString()), ("Name", name), ("Email", AccountSteps.Customer().Email))));
            Assert.DoesNotContain("Profile Updated!", new Site().Post("/Home/UserProfile", ("UserId", uid.ToString()), ("Name", "x"), ("Email", email))); // not signed in
            // A file with a .txt name fails the whole update.
            Assert.Equal("Profile Not Updated!", Alert(site.PostFiles("/Home/UserProfile", new[] { ("UserId", uid.ToString()), ("Name", name), ("Email", email) }, ("Profile", "notes.txt", new byte[] { 65 }))));
            var profile = site.Get("/Home/UserProfile");
            Assert.Contains("value=\"" + name + "\"", profile);
            // The uploaded picture is served from /UserProfileImages under the file name it was
            // sent with.
            Assert.Contains("/UserProfileImages/" + name + ".png", profile);
            Assert.Equal("Addrees Added", Alert(site.Post("/Home/AddNewAddress", Address("NewLane"))));
            var list = site.Get("/Home/AllUserAddress");
            Assert.True(list.Contains("Main Road") && list.Contains("ProfileLane") && list.Contains("NewLane")); // sign-up, profile and new address
            // AddPk of the new address, scoped to this user so another test's NewLane rows cannot
            // match.
            var add = Scalar("SELECT AddPk FROM Tbl_Address WHERE UserFk=@u AND Locality='NewLane'", ("@u", uid)).ToString();
            var other = AccountSteps.Customer().Site; // another customer's edit and delete links find no address
            // The edit form is read through the raw HttpClient, and its HTML must not show this
            // customer's address.
            Assert.DoesNotContain("NewLane", other.Client.GetAsync("/Home/UpdateUserAddress?AddId=" + add).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("Address not updated", Alert(other.Post("/Home/UpdateUserAddress", Address("x", ("AddPk", add)))));
            Assert.Equal("Address not remove", Alert(other.Get("/Home/DeleteUserAddress?AddId=" + add)));
            // The owner's edit form is filled with the stored locality.
            Assert.Contains("value=\"NewLane\"", site.Get("/Home/UpdateUserAddress?AddId=" + add));
            Assert.Equal("Address updated", Alert(site.Post("/Home/UpdateUserAddress", Address("EditedLane", ("AddPk", add)))));
            Assert.Contains("EditedLane", site.Get("/Home/AllUserAddress"));
            Assert.Equal("Address Remove", Alert(site.Get("/Home/DeleteUserAddress?AddId=" + add)));
            Assert.DoesNotContain("EditedLane", site.Get("/Home/AllUserAddress"));
            // Once removed, the same AddId can be neither deleted again nor updated; AddId 0 gets
            // its own not-found message.
            Assert.Equal("Address not remove", Alert(site.Get("/Home/DeleteUserAddress?AddId=" + add)));
            Assert.Equal("Item not found!", Alert(site.Get("/Home/DeleteUserAddress?AddId=0")));
            Assert.Equal("Address not updated", Alert(site.Post("/Home/UpdateUserAddress", Address("x", ("AddPk", add)))));
            // UserId 0 names no account, so the profile update fails.
            Assert.Equal("Profile Not Updated!", Alert(site.Post("/Home/UserProfile", ("UserId", "0"), ("Email", email))));
        }

        [Fact]
        public void AdminSeesNewCustomerReferralAndContactMessage()
        {
            var (site, _, email) = AccountSteps.Customer();
            var friend = Unique("Friend");
            // The referral form must show its phone field.
            Assert.Contains("name=\"PhoneNo\"", site.Get("/Home/Referral"));
            Assert.Equal("Your referal successfully send!", Alert(site.Post("/Home/Referral", ("Name", friend), ("PhoneNo", "9222222222"))));
            // Without PhoneNo the referral is refused.
            Assert.Equal("Your referal not send!", Alert(site.Post("/Home/Referral", ("Name", friend))));
            var admin = Staff("Admin");
            Assert.Contains(email, admin.Get("/Admin/RegisterUserList"));
            // The admin list shows the friend's name and phone in adjacent cells.
            Assert.Contains(friend + "</td><td>9222222222", admin.Get("/Admin/Referrals"));
            // With the current month the list shows the sender's full name before the friend's,
            // and a long-past month must not list the new referral.
            Assert.Contains("Test Q User</td><td>" + friend, admin.Get(Now("/Admin/Referrals")));
            Assert.DoesNotContain(friend, admin.Get("/Admin/Referrals?Year=2001&Month=1"));
            // A visitor needs no sign-in to send a contact message; the unique friend string is
            // reused as the subject so the message can be found.
            new Site().Post("/Home/ContactUs", ("Name", "Visitor"), ("Email", "v@test.local"), ("Subject", friend), ("Message", "hello"));
            Assert.Contains(friend + "</td><td>hello", admin.Get("/Admin/ContactUs"));
            Assert.Contains(friend, admin.Get(Now("/Admin/ContactUs")));
            Assert.DoesNotContain(friend, admin.Get("/Admin/ContactUs?Year=2001&Month=1"));
            // Without an admin session the messages page does not list them.
            Assert.DoesNotContain(friend, new Site().Get("/Admin/ContactUs"));
        }

        [Fact]
        public void AdminCreatesStaffAccountsThatSignIn()
        {
            var admin = Staff("Admin");
            var d = AccountSteps.Distributor(admin);
            Assert.Contains(d.Email, admin.Get("/Admin/Add_Distributor"));
            // The distributor signs in with the contact number as password.
            Assert.Equal("Welcome to Distributor Zone", DistLogin(d.Email, d.Password));
            var m = AccountSteps.DeliveryMan(admin);
            Assert.Contains(m.Email, admin.Get("/Admin/Add_Delivery_Man"));
            // Delivery men sign in through the staff login with the role Delivery.
            Assert.Equal("Welcome to Delivery Zone", StaffLogin("Delivery", m.Email, m.Password));
            var s = AccountSteps.Supplier(admin);
            // EmpId opens the supplier in the edit form.
            Assert.Contains("value=\"" + s.Name + "\"", admin.Get("/Admin/AddSupplier?EmpId=" + s.Pk));
            // Posting supk updates the supplier rather than adding one, and the reply sends the
            // browser back to the supplier page.
            var edited = admin.Post("/Admin/AddSupplier", ("supk", s.Pk.ToString()), ("suppliername", s.Name + "E"), ("suppliermobile", s.Mobile));
            Assert.Contains("Supplier Updated...');window.location.href='/Admin/AddSupplier'", edited);
            Assert.Contains(s.Name + "E", admin.Get("/Admin/AddSupplier"));
            // An anonymous GET of an admin page gets the login alert.
            Assert.Equal("Please Login...", Alert(new Site().Get("/Admin/AddSupplier")));
            var (who, phone) = (Unique("anon") + "@test.local", AccountSteps.Phone());
            // Anonymous posts to each admin form get the login form back; one set of fields serves
            // all three forms.
            foreach (var page in new[] { "/Admin/AddSupplier", "/Admin/Add_Distributor", "/Admin/Add_Delivery_Man" })
                Assert.Contains("name=\"Password\"", new Site().Post(page, ("suppliername", who), ("suppliermobile", phone), ("emailOfDist", who), ("contactNoofDist", phone), ("DeliveryManPk", "0"), ("delEmail", who), ("DelPhone", phone)));
            // The file's bytes are a PNG, so the refusal rests on the .txt name alone.
            Assert.Equal("Please choose an image for the profile picture ...", Alert(admin.PostFiles("/Admin/Add_Distributor", new[] { ("emailOfDist", who), ("contactNoofDist", phone) }, ("profile", "d.txt", Png()))));
            // The same check applies when an existing delivery man is edited.
            Assert.Equal("Please choose an image for the profile picture ...", Alert(admin.PostFiles("/Admin/Add_Delivery_Man", new[] { ("DeliveryManPk", m.Pk.ToString()), ("delEmail", m.Email), ("DelPhone", m.Password) }, ("profile", "d.txt", Png()))));
            // Neither the anonymous posts nor the refused upload created a distributor with that
            // e-mail.
            Assert.Null(Scalar("SELECT dist_pk FROM Tbl_Distributor WHERE emailOfDist=@e", ("@e", who)));
        }

        [Fact]
        public void StaffAccountsRefuseDuplicatesResetPasswordOnEditAndEndOnDelete()
        {
            var admin = Staff("Admin");
            var d = AccountSteps.Distributor(admin);
            // The same e-mail without dist_pk is a duplicate insert and is refused.
            Assert.Equal("Record Already Exist   ...", Alert(admin.Post("/Admin/Add_Distributor", ("emailOfDist", d.Email), ("contactNoofDist", "1"))));
            Assert.Contains("value=\"" + d.Email + "\"", admin.Get("/Admin/Add_Distributor?dist_pk=" + d.Pk));
            var phone = AccountSteps.Phone();
            // Editing changes contactNoofDist, and the sign-in then works with the new number as
            // password.
            Assert.Equal("Record Updated ...", Alert(admin.Post("/Admin/Add_Distributor", ("dist_pk", d.Pk.ToString()), ("emailOfDist", d.Email), ("contactNoofDist", phone))));
            Assert.Equal("Welcome to Distributor Zone", DistLogin(d.Email, phone));
            // Deleting by dist_pk ends that login.
            Assert.Equal("Record Deleted ...", Alert(admin.Get("/Admin/Delete?dist_pk=" + d.Pk)));
            Assert.Equal("Invalid User id and password", DistLogin(d.Email, phone));
            var m = AccountSteps.DeliveryMan(admin);
            // A delivery man with an existing phone is refused even with a new e-mail.
            Assert.Equal("Email Or Phone Number Already Exist ...", Alert(admin.Post("/Admin/Add_Delivery_Man", ("DeliveryManPk", "0"), ("delEmail", "x"), ("DelPhone", m.Password))));
            Assert.Equal("Record Deleted ...", Alert(admin.Get("/Admin/Delete?dpk=" + m.Pk)));
            Assert.Equal("Invalid User id and password", StaffLogin("Delivery", m.Email, m.Password));
            var s = AccountSteps.Supplier(admin);
            // Suppliers count as duplicates by mobile, whatever the name.
            Assert.Equal("Supplier Already Exist...", Alert(admin.Post("/Admin/AddSupplier", ("suppliername", "other"), ("suppliermobile", s.Mobile))));
            Assert.Equal("Supplier Deleted....", Alert(admin.Get("/Admin/Delete?sup=" + s.Pk)));
            Assert.DoesNotContain(s.Name, admin.Get("/Admin/AddSupplier"));
            // Delete with no key gives the error alert.
            Assert.Equal("Something Error  !!!!", Alert(admin.Get("/Admin/Delete")));
        }

        [Fact]
        public void StaffChangePasswordAndSignOut()
        {
            var email = Unique("inv") + "@test.local"; // no page creates staff logins
            // Inserted straight into Tbl_AdminLogin with role Inventory Manager and a plain
            // password, which the staff login then accepts.
            Scalar("INSERT INTO Tbl_AdminLogin (AdminType, Email, IsActive, Name, Password) VALUES ('Inventory Manager', @e, 1, 'Inv', 'old123')", ("@e", email));
            var staff = StaffAs("Inventory Manager", email, "old123");
            var page = staff.Get("/Admin/ChangeAdminPassword");
            Assert.Contains("value=\"" + email + "\"", page);
            // AdminId is read from the form's field; the \d+ group captures its digits.
            var id = System.Text.RegularExpressions.Regex.Match(page, "name=\"AdminId\" value=\"(\\d+)\"").Groups[1].Value;
            Assert.Equal("Your Password Changed", Alert(staff.Post("/Admin/ChangeAdminPassword", ("AdminId", id), ("Email", email), ("Password2", "new123"))));
            Assert.Contains("action=\"/Home/AdminLogin\"", staff.Post("/Admin/ChangeAdminPassword", ("AdminId", id), ("Email", email), ("Password2", "x"))); // signed out
            // A Finance Manager session cannot change another staff member's password.
            Assert.Equal("Password Not Changed", Alert(Staff("Finance Manager").Post("/Admin/ChangeAdminPassword", ("AdminId", id), ("Email", email), ("Password2", "x"))));
            Assert.Equal("Invalid User id and password", StaffLogin("Inventory Manager", email, "old123"));
            Assert.Equal("Welcome to Inventory Zone", StaffLogin("Inventory Manager", email, "new123"));
            // AdminId 0 sends the browser back to the change-password page.
            Assert.Contains("window.location.href='/Admin/ChangeAdminPassword'", StaffAs("Inventory Manager", email, "new123").Post("/Admin/ChangeAdminPassword", ("AdminId", "0"), ("Password2", "x")));
            var admin = Staff("Admin");
            Assert.Equal("Logout Successfully!", Alert(admin.Get("/Admin/Logout")));
            // After logout an admin page shows the login form.
            Assert.Contains("action=\"/Home/AdminLogin\"", admin.Get("/Admin/RegisterUserList"));
            foreach (var (role, home) in new[] { ("Finance Manager", "/Admin_Finance/DashBoard"), ("Inventory Manager", "/Inventory/In_DashBoard") })
            {
                var site = Staff(role);
                var logout = System.Text.RegularExpressions.Regex.Match(site.Get(home), "href=\"(/\\w+/Logout)\"").Groups[1].Value; // the menu's link
                Assert.Equal("Logout Successfully!", Alert(site.Get(logout)));
                // After logout the dashboard no longer shows the logout link.
                Assert.DoesNotContain(logout, site.Get(home));
            }
        }
    }
}
