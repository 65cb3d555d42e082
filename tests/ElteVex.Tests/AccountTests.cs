/*
 * These tests drive the app on the console phone through its account flows: the main menu, logging
 * on, registering, resetting a password, Facebook sign-in, logging out and a session the server
 * ended. Each test starts a fresh App, sends text commands and checks the printed screen. Reusing
 * a stored path in a new App shows what the app keeps between starts. The shared AppFixture is
 * injected so that a test can read the lines the service printed, or restart the service so that
 * it forgets every user and session. Every class in the "app" collection shares that one service
 * process, and the assembly turns off parallel tests, so the tests run one at a time against it.
 */
using System;
using System.Linq;
using Xunit;

namespace ElteVex.Tests
{
    /// <summary>The main menu, logging on and off, registering, and the session ending on the server.</summary>
    [Collection("app")]
    public class AccountTests
    {
        /// <summary>
        /// This is the single service process shared by the whole collection. Restarting it here
        /// also gives every later test a fresh service.
        /// </summary>
        readonly AppFixture service;

        public AccountTests(AppFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void StartShowsTheGuestMenuThenThePersonalOneOnceSignedIn()
        {
            using (var app = new App())
            {
                Assert.StartsWith("[MainActivity] SyvaTec", app.Screen);
                Assert.Contains("Logon / Register", app.Screen);
                Assert.DoesNotContain("My Schedule", app.Screen);
                Assert.DoesNotContain("Log Out", app.Screen);

                // Logon picks Logon / Register, types both fields and taps cmdLogon, then returns
                // the screen shown after that tap.
                string screen = app.Logon("test@example.com", "password1");
                Assert.StartsWith("[MainActivity]", screen);
                Assert.Contains("lblWarnings: Welcome Test User", screen);
                Assert.Contains("My Schedule", screen);
                Assert.Contains("Log Out", screen);
                Assert.DoesNotContain("Logon / Register", screen);
            }
        }

        [Fact]
        public void LogOnRefusesAWrongPasswordAndAutomaticLogOnSignsInOnTheNextStart()
        {
            string storage;
            using (var app = new App())
            {
                // A wrong password leaves the app on the logon screen with a toast, so the next
                // commands type into the same fields.
                string screen = app.Logon("test@example.com", "wrong");
                Assert.StartsWith("[LogonViewController]", screen);
                Assert.Contains("toast: The e-mail address or password is not correct.", screen);

                // chkAutoLogin is ticked only on this second attempt. The next start must sign in
                // from storage with no input.
                screen = app.Do("type txtPassword password1", "tap chkAutoLogin", "tap cmdLogon");
                Assert.Contains("Welcome Test User", screen);
                storage = app.Storage;
            }
            // Passing the first App's storage keeps what it saved. Without it, App makes a new
            // temporary folder.
            using (var app = new App(storage))
            {
                Assert.StartsWith("[MainActivity]", app.Screen);
                Assert.Contains("Welcome Test User", app.Screen);
            }
        }

        [Fact]
        public void RegisterChecksEachFieldAndTheServiceThenOpensMyDetails()
        {
            using (var app = new App())
            {
                app.Pick("tableMenu", "Logon / Register");
                // The first tap opens the Register screen from the logon screen, and the second
                // submits the still-empty form.
                Assert.Contains("toast: Please enter your e-mail address.", app.Do("tap cmdRegister", "tap cmdRegister"));
                // Every field is filled but chkAgree is left unticked, so the terms check is the
                // one that fails next.
                app.Do("type txtEmail test@example.com", "type txtName Robin", "type txtPassword1 a1", "type txtPassword2 a1");
                Assert.Contains("toast: You must agree to the terms", app.Do("tap cmdRegister"));
                Assert.Contains("toast: This e-mail address is already registered.", app.Do("tap chkAgree", "tap cmdRegister"));
                // NewEmail gives an address no account has yet, and changing only txtPassword2
                // makes the two passwords differ.
                app.Do("type txtEmail " + App.NewEmail(), "type txtPassword2 b2");
                Assert.Contains("toast: The passwords do not match.", app.Do("tap cmdRegister"));

                string screen = app.Do("type txtPassword2 a1", "tap cmdRegister");
                Assert.StartsWith("[Details] My Details", screen);
                Assert.Contains("txtName: \"Robin\"", screen);
                Assert.Contains("Welcome Robin", app.Do("tap cmdSave"));
            }
        }

        [Fact]
        public void ResetPasswordRefusesABadAddressAndRecordsAGoodOne()
        {
            using (var app = new App())
            {
                app.Pick("tableMenu", "Logon / Register");
                app.Do("tap cmdForgotten");
                Assert.Contains("toast: Please enter a valid e-mail address", app.Do("type txtEMail someone@example", "tap cmdRequest"));

                string screen = app.Do("type txtEMail test@example.com", "tap cmdRequest");
                Assert.Contains("lblTopLabel: Thank you. If test@example.com is registered with us", screen);
                // After a successful request the request button is gone, so no second request can
                // be sent from this screen.
                Assert.DoesNotContain("cmdRequest", screen);
                // AppFixture's reader thread adds to ServiceOutput under this same lock, so the
                // lock must be held while the list is searched.
                lock (service.ServiceOutput)
                    Assert.Contains(service.ServiceOutput, l => l.Contains("password reset request recorded for test@example.com"));
            }
        }

        [Fact]
        public void FacebookSignInRegistersThenLogsOnTheAccount()
        {
            string email = App.NewEmail(), storage;
            using (var app = new App())
            {
                // A Log On screen opened and left before must not log on as well.
                app.Pick("tableMenu", "Logon / Register");
                app.Do("back");
                app.Pick("tableMenu", "Logon / Register");
                // chkAutoFacebook is ticked before the Facebook sign-in, and the later starts rely
                // on that to log on by themselves.
                string screen = app.Do("tap chkAutoFacebook", "facebook Ann Lee " + email);
                Assert.StartsWith("[Details] My Details", screen);
                Assert.DoesNotContain("toast:", screen);
                Assert.Contains("txtName: \"Ann Lee\"", screen);
                Assert.Contains("Welcome Ann Lee", app.Do("tap cmdSave"));
                storage = app.Storage;
            }
            // The phone keeps the Facebook account, and the automatic logon holds at each start.
            for (int start = 0; start < 2; start++)
                using (var app = new App(storage))
                    Assert.Contains("Welcome Ann Lee", app.Screen);
            using (var app = new App(storage))
            {
                // This taps the Log Out row by the index Row finds on the current screen, which is
                // the same command Pick would send.
                app.Do("item tableMenu " + app.Row("tableMenu", "Log Out"));
                app.Pick("tableMenu", "Logon / Register");
                Assert.Contains("cmdFacebook: [Log On with Facebook]", app.Screen);
                // The phone has kept the Facebook account, so a single tap on cmdFacebook logs on
                // again without typing anything.
                Assert.Contains("Welcome Ann Lee", app.Do("tap cmdFacebook"));
            }
        }

        [Fact]
        public void LogOutShowsTheGuestMenuAndForgetsTheStoredLogon()
        {
            string storage;
            using (var app = new App())
            {
                // Passing true ticks chkAutoLogin before logging on, so the logon is stored. Log
                // Out must then clear it, or the next start would sign in again.
                app.Logon("test@example.com", "password1", true);
                string screen = app.Pick("tableMenu", "Log Out");
                Assert.Contains("Logon / Register", screen);
                Assert.DoesNotContain("Welcome", screen);
                storage = app.Storage;
            }
            using (var app = new App(storage))
                Assert.Contains("Logon / Register", app.Screen);
        }

        [Fact]
        public void ASessionThatTheServerEndedSignsOutBackToTheMainMenu()
        {
            // One App serves both entries. Each round ends back on the guest menu, so Register can
            // start again from tableMenu.
            using (var app = new App())
                foreach (string entry in new[] { "Random Show", "My Schedule" })
                {
                    app.Register(App.NewEmail());
                    app.Do("tap cmdSave");
                    // The restart drops every session, so the account just registered holds a
                    // session that the server no longer knows.
                    service.StartService();
                    // Random Show and My Schedule both call the server. Each must lead back to
                    // MainActivity with the logged-off toast and the guest menu.
                    string screen = app.Pick("tableMenu", entry);
                    Assert.StartsWith("[MainActivity]", screen);
                    Assert.Contains("toast: You have been logged off by the server, please log on again.", screen);
                    Assert.Contains("Logon / Register", screen);
                }
        }
    }
}
