/*
 * Drives the game's purchase, exit, analytics and ad calls through the Android bridge, and checks
 * both what goes out and what comes back. Each test boots into a new save folder and fetches the
 * ServiceProviderManager from the Managers object. Answers then reach the game in one of two ways:
 * frames run so that AndroidPhone replies, or a reply is fed straight into the WBServiceProvider
 * object's NotifyCallback, as the Java side would send it. Outgoing calls are read back from
 * AndroidPhone.Sent, a list of call strings. LastEvent parses the JSON inside the newest
 * SendEvent(...) entry of that list.
 */
using System.Collections.Generic;
using Dravetix;
using Dravetix.ColorRoad;
using Dravetix.Platform;
using Dravetix.Platform.Android;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Purchases (job 17) and the phone's other platform calls (job 18) through the Android bridge
    /// stand-in.
    /// </summary>
    public class PlatformTests
    {
        /// <summary>
        /// Boot has to run before the lookup, because the manager is found by the name of the
        /// Managers object that Boot builds.
        /// </summary>
        static ServiceProviderManager BootManagers()
        {
            GameRun.Boot(GameRun.NewSaveFolder());
            return GameObject.Find("Managers").GetComponent<ServiceProviderManager>();
        }

        /// <summary>Answers as the Java side does, at once.</summary>
        static void JavaAnswers(string method, string args)
        {
            // Unity's SendMessage runs the receiver synchronously, so callers can assert as soon
            // as this returns, without running any frames.
            GameObject.Find("WBServiceProvider").SendMessage("NotifyCallback", new JavaMessage { method = method, args = args }.ToJson());
        }

        static EventInfo LastEvent()
        {
            // Takes the newest SendEvent entry. The substring skips the 10-character "SendEvent("
            // prefix, and its length leaves out 11 characters, that prefix plus the closing
            // parenthesis. Only the JSON between them remains.
            var sent = AndroidPhone.Sent.FindLast(s => s.StartsWith("SendEvent("));
            return sent.Substring("SendEvent(".Length, sent.Length - "SendEvent()".Length).FromJson<EventInfo>();
        }

        [Fact]
        public void PurchaseFromTheBootedGameEndsInPurchaseFailedWithNothingGranted()
        {
            var spm = BootManagers();
            GameRun.Frames();
            var database = DatabaseService.Instance;
            // JSON snapshots taken before the purchase let the test prove that a failed purchase
            // changed neither the player nor the inventory.
            string player = database.FindPlayer().ToJson(), inventory = database.FindInventory().ToJson();
            string failed = null;
            bool succeeded = false;
            spm.PurchaseFailed += (product, error) => failed = product.productID + ":" + error;
            spm.PurchaseSucceeded += product => succeeded = true;

            // BillingPays is left false, so the bridge answers the pay request with a cancel, and
            // the manager reports that as a failure carrying the user-cancelled text.
            spm.Purchase(new PurchaseArgs { productID = "RemoveAd" });
            GameRun.Frames();

            // The launch call must reach the phone carrying the numeric product id and the price
            // that the store holds for RemoveAd.
            Assert.Contains(AndroidPhone.Sent, s => s.StartsWith("LaunchGoodsPay(") && s.Contains("\"productId\":1") && s.Contains("\"productPrice\":600"));
            Assert.Equal("RemoveAd:用户取消支付", failed);
            Assert.False(succeeded);
            Assert.Equal(player, database.FindPlayer().ToJson());
            Assert.Equal(inventory, database.FindInventory().ToJson());
            Assert.Empty(EngineHost.Errors);
        }

        [Fact]
        public void StoreNotSetUpYetFailsAtOnceWithText1215()
        {
            Scenes.RegisterAll();
            EngineHost.Quit();
            EngineHost.PersistentDataPath = GameRun.NewSaveFolder();
            // The Start scene is built but no frame has run, so the server has not set up the store.
            EngineHost.Start("Start");
            string failed = null;
            ServiceProviderManager.Instance.PurchaseFailed += (product, error) => failed = error;
            // The send count is recorded first, so the test can prove that Purchase put no call of
            // any kind on the phone.
            int from = AndroidPhone.Sent.Count;

            ServiceProviderManager.Instance.Purchase(new PurchaseArgs { productID = "RemoveAd" });

            // The failure is reported inside Purchase itself, before any frame has run.
            Assert.Equal("商店还没有准备好，请稍后再试", failed);
            Assert.Equal(from, AndroidPhone.Sent.Count);
            EngineHost.Quit();
        }

        [Fact]
        public void PaidPurchaseSucceedsAndAFailureWithoutMessageSaysPaymentFailed()
        {
            var spm = BootManagers();
            string succeeded = null, failed = null;
            spm.PurchaseSucceeded += product => succeeded = product.productID;
            spm.PurchaseFailed += (product, error) => failed = product.productID + ":" + error;
            try
            {
                // BillingPays is static and shared between tests. The finally resets it even if
                // Purchase throws, so other tests keep the cancelling answer.
                AndroidPhone.BillingPays = true;
                spm.Purchase(new PurchaseArgs { productID = "RemoveAd" });
                GameRun.Frames();
            }
            finally
            {
                AndroidPhone.BillingPays = false;
            }
            Assert.Equal("RemoveAd", succeeded);
            Assert.Null(failed);

            // This second purchase is settled by the injected answer. Result 2 with no message
            // text becomes the generic payment-failed string.
            spm.Purchase(new PurchaseArgs { productID = "RemoveAd" });
            JavaAnswers("OnLaunchGoodsPay", "{\"result\":2}");
            Assert.Equal("RemoveAd:支付失败", failed);
            // Drops the phone's own answer, which comes after the purchase has been settled.
            EngineHost.Quit();
        }

        [Fact]
        public void NotifyCallbackDispatchesByMethodAndIgnoresUnknownOnes()
        {
            var spm = BootManagers();
            var seen = new List<string>();
            spm.OnGameExitComplete += exit => seen.Add("exit " + exit);
            spm.OnShowGameExitComplete += () => seen.Add("ask");

            // "true" raises the exit event with that value, "false" raises the show-exit event
            // instead, and an unknown method is dropped without logging an error.
            JavaAnswers("OnGameExit", "true");
            JavaAnswers("OnGameExit", "false");
            JavaAnswers("OnSomethingElse", "{}");

            Assert.Equal(new[] { "exit True", "ask" }, seen);
            Assert.Empty(EngineHost.Errors);
        }

        class UnlockScene { public string SceneID; }

        class RoundEnd { public int Rank; public string Mode; }

        [Fact]
        public void EventIsSentAsAPlainIdOrUnderItsTypeNameWithOneFieldAsLabelOrManyAsAttributes()
        {
            BootManagers();

            // LastEvent is read after every send, because each SendEvent appends to the same
            // shared list.
            AnalyticsManager.Instance.SendEvent("StartGame");
            var plain = LastEvent();
            AnalyticsManager.Instance.SendEvent(new UnlockScene { SceneID = "City" });
            var label = LastEvent();
            AnalyticsManager.Instance.SendEvent(new RoundEnd { Rank = 3, Mode = "Solo" });
            var attributes = LastEvent();

            Assert.Equal(EventInfo.EventInfoType.EventId, plain.type);
            Assert.Equal("StartGame", plain.eventId);
            Assert.Null(plain.eventLabel);
            Assert.Equal(EventInfo.EventInfoType.Label, label.type);
            Assert.Equal("UnlockScene", label.eventId);
            Assert.Equal("City", label.eventLabel);
            Assert.Equal(EventInfo.EventInfoType.Attributes, attributes.type);
            Assert.Equal("RoundEnd", attributes.eventId);
            // A class with several fields is flattened into field-name-to-string pairs, so Rank 3
            // becomes "3".
            Assert.Equal(new Dictionary<string, string> { { "Rank", "3" }, { "Mode", "Solo" } }, attributes.attributes);
        }

        [Fact]
        public void AdThatDoesNotPlayThroughFailsAndOnlyTheFirstAnswerCounts()
        {
            BootManagers();
            var results = new List<AdsResult>();

            // The open result with status 0 is reported as Fail. The frames that follow let any
            // later answer from the phone arrive, and the one-element check proves that the
            // callback fired only once.
            AdvertisementManager.Instance.Show("reward", AdsType.Video, results.Add);
            JavaAnswers("OnAdsOpenResult", "{\"adID\":0,\"result\":1,\"status\":0}");
            GameRun.Frames();

            Assert.Equal(new[] { AdsResult.Fail }, results);
        }
    }
}
