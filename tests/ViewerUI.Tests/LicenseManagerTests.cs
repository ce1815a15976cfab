using System.Threading.Tasks;
using Newtonsoft.Json;
using ViewerUI.Models.FeatureDetails;
using ViewerUI.Models.LicenseDetails;
using Xunit;

namespace ViewerUI.Tests
{
    /// <summary>
    /// The licence gating LicenseManager applies after the engine's UpdateSubscriptionDetails.
    /// </summary>
    public class LicenseManagerTests
    {
        private readonly EngineSession Session = new EngineSession();
        private readonly LicenseManager LicenseManager;

        public LicenseManagerTests()
        {
            LicenseManager = new LicenseManager(Session.SessionDetails, Session.Processor);
        }

        /// <summary>
        /// SubscriptionDetails travels as a JSON string inside the data message.
        /// </summary>
        private Task SendSubscription(object Subscription)
        {
            return Session.SendData(new { DataKey = "UpdateSubscriptionDetails", SubscriptionDetails = JsonConvert.SerializeObject(Subscription) });
        }

        private (bool Available, bool RestrictedByAdmin) Check(FeaturesList Feature)
        {
            LicenseManager.CheckIfFeatureAvailable(Feature, out bool Available, out bool RestrictedByAdmin);
            return (Available, RestrictedByAdmin);
        }

        [Fact]
        public async Task EditionAndAdminListGiveAvailableRestrictedOrNotInEdition()
        {
            // These are built before the subscription arrives, so they have to follow the later
            // update.
            var InviteTechnicianDetails = new InviteTechnicianDetails(Session.Processor, LicenseManager);
            var ChatDetails = new ChatDetails(Session.Processor, LicenseManager);
            var RemoteControlDetails = new RemoteControlDetails(Session.Processor, LicenseManager);

            await SendSubscription(new
            {
                permissions = new { module = "REMOTE_SUPPORT", features = new[] { "SESSION_TRANSFER_OR_INVITE_TECHNICIAN" } },
                remote_support_license = new { edition = "STANDARD", features = new[] { "SESSION_TRANSFER_OR_INVITE_TECHNICIAN", "FILE_TRANSFER", "KEYBOARD_AND_MOUSE_CONTROL" } },
                client_details = new { emailId = "tech@example.com" }
            });
            LicenseManager.UpdateUIBasedOnLicense();

            // In the edition and in the admin list gives available. In the edition but missing
            // from the admin list gives restricted by admin. Outside the edition gives neither.
            Assert.Equal((true, false), Check(FeaturesList.InviteTechnician));
            Assert.Equal((false, true), Check(FeaturesList.FileTransferFull));
            Assert.Equal((false, false), Check(FeaturesList.InstantChat));
            // A feature restricted by admin is still shown; one outside the edition is not.
            Assert.True(LicenseManager.CanIShowThisFeature(FeaturesList.FileTransferFull));
            Assert.True(InviteTechnicianDetails.CanIShowThisFeature);
            Assert.False(ChatDetails.CanIShowThisFeature);
            Assert.True(RemoteControlDetails.CanIShowThisFeature);
            // STANDARD comes back as Standard.
            Assert.Equal("Standard", LicenseManager.GetEditionName());
            Assert.Equal("tech@example.com", Session.SessionDetails.TechnicianEmail);
        }

        [Fact]
        public async Task AnUnattendedSessionReadsItsOwnLicenceHidesShareMyScreenAndMayElevate()
        {
            // UNATTENDED_ACCESS makes the session URS and takes features from
            // remote_access_license, so CLIPBOARD_SHARING under remote_support_license counts for
            // nothing.
            await SendSubscription(new
            {
                permissions = new { module = "UNATTENDED_ACCESS", features = new[] { "SHARE_MY_SCREEN", "POWER_OPTIONS" } },
                remote_support_license = new { features = new[] { "CLIPBOARD_SHARING" } },
                remote_access_license = new { features = new[] { "TWO_WAY_SCREEN_SHARING", "URS_POWER_OPTIONS" } }
            });

            Assert.True(Session.SessionDetails.IsSessionURS);
            Assert.Equal((false, false), Check(FeaturesList.ClipboardSupport));
            Assert.Equal((true, false), Check(FeaturesList.SwapScreen));
            // Swap screen is available here but hidden in a URS session. Elevation is available
            // without being listed.
            Assert.False(LicenseManager.CanIShowThisFeature(FeaturesList.SwapScreen));
            Assert.Equal((true, false), Check(FeaturesList.ElevateToAdminMode));
            Assert.Equal((true, false), Check(FeaturesList.PowerOptions));
        }

        [Fact]
        public async Task PowerOptionsStayRestrictedWhileElevationIs()
        {
            await SendSubscription(new
            {
                permissions = new { module = "REMOTE_SUPPORT", features = new[] { "POWER_OPTIONS" } },
                remote_support_license = new { features = new[] { "POWER_OPTIONS" } }
            });

            // Elevation is not listed, so it comes out restricted by admin. Power options follow
            // it, even though both lists name POWER_OPTIONS.
            Assert.Equal((false, true), Check(FeaturesList.ElevateToAdminMode));
            Assert.Equal((false, true), Check(FeaturesList.PowerOptions));
        }
    }
}
