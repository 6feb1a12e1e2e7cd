/*
 * Checks that the home page renders and that every staff role, and delivery men and distributors
 * made by the admin, can sign in and reach their own dashboard. A successful login answers with a
 * script whose redirect Site.Follow opens, and each dashboard is recognised by the start of its
 * page title.
 */
using Xunit;

namespace CyveDex.Tests
{
    public class SignInTests
    {
        [Fact]
        public void HomePageRendersWithLayout()
        {
            var page = new Site().Get("/");
            Assert.Contains("Misaro Grocery", page);
            Assert.Contains("/Home/AdminLogin", page);
        }

        [Theory]
        [InlineData("Admin", "Dashboard")]
        [InlineData("Finance Manager", "Finance")]
        [InlineData("Inventory Manager", "Low stock")]
        [InlineData("CRM Manager", "CRM dashboard")]
        [InlineData("Admin Head", "Admin head")]
        public void EachStaffRoleSignsInToItsDashboard(string role, string title)
        {
            var login = Site.StaffLogins[role];
            var site = new Site();
            // The role name is also sent as the user field, which picks the kind of account.
            var answer = site.Post("/Home/AdminLogin", ("UserId", login[0]), ("Password", login[1]), ("user", role));
            // The title starts with the dashboard name followed by " - ", so a page of another
            // role does not match.
            Assert.Contains("<title>" + title + " - ", site.Follow(answer));
        }

        [Fact]
        public void DeliveryMenAndDistributorsMadeByTheAdminSignInToTheirDashboards()
        {
            var admin = Site.Staff("Admin");
            var m = AccountSteps.DeliveryMan(admin);
            var man = new Site();
            // Delivery men sign in through the staff login with the user field Delivery;
            // distributors use their own login action.
            Assert.Contains("<title>Delivery - ", man.Follow(man.Post("/Home/AdminLogin", ("UserId", m.Email), ("Password", m.Password), ("user", "Delivery"))));
            var d = AccountSteps.Distributor(admin);
            var dist = new Site();
            Assert.Contains("<title>Distributor dashboard - ", dist.Follow(dist.Post("/Home/Distributor_Login", ("UserId", d.Email), ("Password", d.Password))));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var answer = new Site().Post("/Home/AdminLogin", ("UserId", "admin@misaro.local"), ("Password", "wrong"), ("user", "Admin"));
            // A refused login answers with an alert instead of a redirect.
            Assert.Equal("Invalid User id and password", Site.Alert(answer));
        }
    }
}
