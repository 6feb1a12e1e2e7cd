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
        [InlineData("Admin", "/Admin/DashBoard")]
        [InlineData("Finance Manager", "/Admin_Finance/DashBoard")]
        [InlineData("Inventory Manager", "/Inventory/In_DashBoard")]
        [InlineData("CRM Manager", "/Admin_CRM/DashBoard")]
        [InlineData("Admin Head", "/AdminHead/DashBoard")]
        public void EachStaffRoleSignsInToItsDashboard(string role, string dashboard)
        {
            var login = Site.StaffLogins[role];
            var answer = new Site().Post("/Home/AdminLogin", ("UserId", login[0]), ("Password", login[1]), ("user", role));
            Assert.Contains("window.location.href='" + dashboard + "'", answer);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var answer = new Site().Post("/Home/AdminLogin", ("UserId", "admin@misaro.local"), ("Password", "wrong"), ("user", "Admin"));
            Assert.Equal("Invalid User id and password", Site.Alert(answer));
        }
    }
}
