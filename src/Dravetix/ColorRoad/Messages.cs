/*
 * Data carried in requests and replies between client and server, plus the shapes of the cloud
 * save's documents and patches. DatabaseService fills CloudDocumentPackage, and CloudPatchPackage
 * describes changes from one document version to another.
 */
using System;
using System.Collections.Generic;

namespace Dravetix.ColorRoad
{
    public class AccountArgs
    {
        public LoginType loginType;
        public string deviceID;
    }

    public class ReconnectArgs
    {
        public string loginToken;
        public LoginType loginType;
        public string deviceID;
    }

    public class LoginReplyMessage
    {
        public string loginToken;
    }

    public class RewardReplyMessage
    {
        public List<Reward> Rewards;
    }

    public class ItemListMessage
    {
    }

    public class SystemEventMessage
    {
    }

    public class VirtualHeadData
    {
        /// <summary>
        /// Created with the object, so a new message never has a null list, unlike the other list
        /// fields here.
        /// </summary>
        public List<int> headIconsIndex = new List<int>();
    }

    public class UnlockItem
    {
        public string ItemID;
        public bool IsNew;
        public bool IsUnlock;
        public int UnlockRemainTimes;
    }

    public class MissionItem
    {
    }

    /// <summary>
    /// A timed item; views follow its State and UnlockTime.
    /// </summary>
    public class TermlyItem : Dravetix.DataBinding.BindableObject
    {
        /// <summary>
        /// Backing fields for the notifying properties; ItemID and RefID are auto-properties and
        /// raise no change.
        /// </summary>
        private TermlyState state;
        private DateTime unlockTime;

        public string ItemID { get; set; }
        public string RefID { get; set; }
        /// <summary>
        /// SetProperty raises a change only when the value differs, and names the property through
        /// the caller's member name.
        /// </summary>
        public TermlyState State { get { return state; } set { SetProperty(ref state, value); } }
        public DateTime UnlockTime { get { return unlockTime; } set { SetProperty(ref unlockTime, value); } }
    }

    public class DailyRewardItem
    {
        public int Day;
        public DailyRewardState State;
    }

    public class CloudDocument
    {
        /// <summary>
        /// The metadata's count for this document when the package was built.
        /// </summary>
        public int docVersion;
        public string data;
        public string hash;
    }

    public class CloudDocumentPackage
    {
        public CloudDocument player;
        public CloudDocument inventory;
        public CloudDocument state;
        public CloudDocument version;
    }

    /// <summary>
    /// The change of one document: the JSON diff from the source version to the target, and the
    /// MD5 of the patched document.
    /// </summary>
    public class CloudPatch
    {
        public int sourceDocVersion;
        public int targetDocVersion;
        public string diff;
        public string hash;
    }

    public class CloudPatchPackage
    {
        /// <summary>
        /// All four patches exist from construction, so a package can be filled field by field;
        /// CloudDocumentPackage's documents start null instead.
        /// </summary>
        public CloudPatch player = new CloudPatch();
        public CloudPatch inventory = new CloudPatch();
        public CloudPatch state = new CloudPatch();
        public CloudPatch version = new CloudPatch();
    }
}
