/*
 * Defines five network message types whose fields can be sent in full or as changes, and whose
 * setters report each property change to data-binding listeners. Each property setter passes a
 * fixed position to SetProperty. Serialize writes a bitmask of the dirtyFlags bits, then only the
 * flagged fields, in ascending bit order, and clears the flags. Deserialize reads the same mask
 * and pulls the same fields in the same order back through the public setters. The three
 * collection-holding types skip the field mask and write one dictionary delta per collection
 * instead. Writer and reader of a type must agree on field order, value widths and mask width.
 */
using System;
using Lidgren.Network;

namespace Dravetix.ColorRoad
{
    /// <summary>
    /// Carries three account strings. The mask fits in one byte because only bits 1, 2 and 4 are
    /// ever tested.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class AccountMessage : MarkableObject, IMessage, Dravetix.DataBinding.INotifyPropertyChanged
    {
        private string userID;

        public string UserID
        {
            get
            {
                return userID;
            }
            set
            {
                // The third argument is this field's position. Serialize and Deserialize test bit
                // 1 << position for it, so UserID is mask 1, Username mask 2 and Icon mask 4.
                // Changing a position here means changing both masks below to match.
                SetProperty(ref userID, value, 0);
                // Raised on every assignment, including those made by Deserialize, so applying a
                // received message notifies listeners once per field it contains.
                NotifyPropertyChanged("UserID");
            }
        }

        private string username;

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                SetProperty(ref username, value, 1);
                NotifyPropertyChanged("Username");
            }
        }

        private string icon;

        public string Icon
        {
            get
            {
                return icon;
            }
            set
            {
                SetProperty(ref icon, value, 2);
                NotifyPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Writes the mask, then each flagged string in the order UserID, Username, Icon. For
        /// example, with Username and Icon flagged the mask is 2 | 4 = 6: byte 6 is written,
        /// followed by two strings. With no flags set, only a zero byte goes out.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The byte cast keeps only the low eight bits. Bits 1, 2 and 4 all fit, but a fourth
            // field would have to stay within bit 128.
            buffer.Write((byte)dirtyFlags);

            if ((dirtyFlags & 1) != 0)
                buffer.Write(UserID);

            if ((dirtyFlags & 2) != 0)
                buffer.Write(Username);

            if ((dirtyFlags & 4) != 0)
                buffer.Write(Icon);

            // Cleared after writing, so the next Serialize sends only fields assigned since this
            // call.
            dirtyFlags = 0;
        }

        /// <summary>
        /// Reads the mask byte and assigns only the fields whose bits are set, leaving the others
        /// untouched. The read order must match the write order in Serialize, or strings land in
        /// the wrong property.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            int fieldkey = buffer.ReadByte();

            // Assigning through the property rather than the field makes SetProperty run and
            // PropertyChanged fire for the received value.
            if ((fieldkey & 1) != 0)
                UserID = buffer.ReadString();

            if ((fieldkey & 2) != 0)
                Username = buffer.ReadString();

            if ((fieldkey & 4) != 0)
                Icon = buffer.ReadString();
        }

        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local first, so a subscriber removed on another thread
        /// between the null check and the call cannot leave a null to invoke.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            Action<object, string> handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }
    }

    /// <summary>
    /// Carries ladder group, ladder score and player level, using the same one-byte mask scheme as
    /// AccountMessage, with bits 1, 2 and 4.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class GameStateMessage : MarkableObject, IMessage, Dravetix.DataBinding.INotifyPropertyChanged
    {
        private LadderTournamentGroup ladderGroup;

        public LadderTournamentGroup LadderGroup
        {
            get
            {
                return ladderGroup;
            }
            set
            {
                SetProperty(ref ladderGroup, value, 0);
                NotifyPropertyChanged("LadderGroup");
            }
        }

        private long ladderScore;

        public long LadderScore
        {
            get
            {
                return ladderScore;
            }
            set
            {
                SetProperty(ref ladderScore, value, 1);
                NotifyPropertyChanged("LadderScore");
            }
        }

        private int playerLevel;

        public int PlayerLevel
        {
            get
            {
                return playerLevel;
            }
            set
            {
                SetProperty(ref playerLevel, value, 2);
                NotifyPropertyChanged("PlayerLevel");
            }
        }

        public void Serialize(NetBuffer buffer)
        {
            buffer.Write((byte)dirtyFlags);

            // The enum goes on the wire as a 32-bit integer and is cast back in Deserialize. A
            // value with no named member still round-trips unchanged.
            if ((dirtyFlags & 1) != 0)
                buffer.Write((int)LadderGroup);

            // Written as a full 64-bit value, matching ReadInt64 below.
            if ((dirtyFlags & 2) != 0)
                buffer.Write(LadderScore);

            if ((dirtyFlags & 4) != 0)
                buffer.Write(PlayerLevel);

            dirtyFlags = 0;
        }

        /// <summary>
        /// Same mask-then-fields reading as AccountMessage. Bit 1 expects 4 bytes, bit 2 expects 8
        /// bytes and bit 4 expects 4 bytes.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            int fieldkey = buffer.ReadByte();

            if ((fieldkey & 1) != 0)
                LadderGroup = (LadderTournamentGroup)buffer.ReadInt32();

            if ((fieldkey & 2) != 0)
                LadderScore = buffer.ReadInt64();

            if ((fieldkey & 4) != 0)
                PlayerLevel = buffer.ReadInt32();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            Action<object, string> handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }
    }

    /// <summary>
    /// Holds three keyed item collections. Instead of a field mask, each collection is sent as a
    /// delta computed by WriteMessageDictionaryDelta.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class InventoryMessage : MarkableObject, IMessage, Dravetix.DataBinding.INotifyPropertyChanged
    {
        /// <summary>
        /// All six dictionaries are created here, so none is null before the first Serialize or
        /// Deserialize.
        /// </summary>
        public InventoryMessage()
        {
            unlockItems = new Dravetix.DataBinding.ObservableDictionary<string, UnlockItem>();
            missionItems = new Dravetix.DataBinding.ObservableDictionary<int, MissionItem>();
            termlyItems = new Dravetix.DataBinding.ObservableDictionary<string, TermlyItem>();
            _unlockItems = new System.Collections.Generic.Dictionary<string, UnlockItem>();
            _missionItems = new System.Collections.Generic.Dictionary<int, MissionItem>();
            _termlyItems = new System.Collections.Generic.Dictionary<string, TermlyItem>();
        }

        private Dravetix.DataBinding.ObservableDictionary<string, UnlockItem> unlockItems;
        private Dravetix.DataBinding.ObservableDictionary<int, MissionItem> missionItems;
        private Dravetix.DataBinding.ObservableDictionary<string, TermlyItem> termlyItems;

        /// <summary>
        /// Each underscore-prefixed dictionary is passed, together with its bindable counterpart,
        /// as the second argument of WriteMessageDictionaryDelta. Nothing else in this class reads
        /// or writes them.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, UnlockItem> _unlockItems;
        private System.Collections.Generic.Dictionary<int, MissionItem> _missionItems;
        private System.Collections.Generic.Dictionary<string, TermlyItem> _termlyItems;

        /// <summary>
        /// Writes the unlock, mission and termly deltas in that fixed order. Deserialize reads them
        /// in the same order.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // Cleared before writing because this type marks no individual fields. What gets sent
            // is decided per dictionary by the delta calls.
            dirtyFlags = 0;
            buffer.WriteMessageDictionaryDelta(unlockItems, _unlockItems);
            buffer.WriteMessageDictionaryDelta(missionItems, _missionItems);
            buffer.WriteMessageDictionaryDelta(termlyItems, _termlyItems);
        }

        /// <summary>
        /// Applies each incoming delta to the bindable dictionary only. The underscore companions
        /// are not touched on the reading side.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            buffer.ReadMessageDictionaryDelta(unlockItems);
            buffer.ReadMessageDictionaryDelta(missionItems);
            buffer.ReadMessageDictionaryDelta(termlyItems);
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }

        /// <summary>
        /// Returns the same dictionary instance for the object's whole life, since there is no
        /// setter. Bindings made to it keep seeing later Deserialize updates. The mission
        /// dictionary has no such accessor here.
        /// </summary>
        public Dravetix.DataBinding.ObservableDictionary<string, UnlockItem> UnlockItems
        {
            get { return unlockItems; }
        }

        public Dravetix.DataBinding.ObservableDictionary<string, TermlyItem> TermlyItems
        {
            get { return termlyItems; }
        }
    }

    /// <summary>
    /// Holds 17 player fields, using bits 1 through 65536. That is more than a byte can hold, so
    /// the mask is written in full and read back as a 32-bit integer.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class PlayerMessage : MarkableObject, IMessage, Dravetix.DataBinding.INotifyPropertyChanged
    {
        /// <summary>
        /// VirtualHeadIcons starts as an empty instance rather than null, so it can be serialized
        /// even if it is never assigned.
        /// </summary>
        public PlayerMessage()
        {
            virtualHeadIcons = new VirtualHeadData();
        }

        private string userID;

        public string UserID
        {
            get
            {
                return userID;
            }
            set
            {
                SetProperty(ref userID, value, 0);
                NotifyPropertyChanged("UserID");
            }
        }

        private string username;

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                SetProperty(ref username, value, 1);
                NotifyPropertyChanged("Username");
            }
        }

        private string userIcon;

        public string UserIcon
        {
            get
            {
                return userIcon;
            }
            set
            {
                SetProperty(ref userIcon, value, 2);
                NotifyPropertyChanged("UserIcon");
            }
        }

        /// <summary>
        /// The attribute records long as the message type of this field. Serialize and Deserialize
        /// move it as a plain 64-bit value through the long-typed Gold property.
        /// </summary>
        [MessagePropertyType(typeof(long))]
        private ObscuredLong gold;

        public long Gold
        {
            get
            {
                // The stored value is returned through the long-typed property. The wire format
                // uses long as well, via Write(Gold) and ReadInt64.
                return gold;
            }
            set
            {
                SetProperty(ref gold, value, 3);
                NotifyPropertyChanged("Gold");
            }
        }

        [MessagePropertyType(typeof(long))]
        private ObscuredLong diamond;

        public long Diamond
        {
            get
            {
                return diamond;
            }
            set
            {
                SetProperty(ref diamond, value, 4);
                NotifyPropertyChanged("Diamond");
            }
        }

        private int level;

        public int Level
        {
            get
            {
                return level;
            }
            set
            {
                SetProperty(ref level, value, 5);
                NotifyPropertyChanged("Level");
            }
        }

        private int currentLevelExp;

        public int CurrentLevelExp
        {
            get
            {
                return currentLevelExp;
            }
            set
            {
                SetProperty(ref currentLevelExp, value, 6);
                NotifyPropertyChanged("CurrentLevelExp");
            }
        }

        private int totalExp;

        public int TotalExp
        {
            get
            {
                return totalExp;
            }
            set
            {
                SetProperty(ref totalExp, value, 7);
                NotifyPropertyChanged("TotalExp");
            }
        }

        private string currentAvatar;

        public string CurrentAvatar
        {
            get
            {
                return currentAvatar;
            }
            set
            {
                SetProperty(ref currentAvatar, value, 8);
                NotifyPropertyChanged("CurrentAvatar");
            }
        }

        private VirtualHeadData virtualHeadIcons;

        public VirtualHeadData VirtualHeadIcons
        {
            get
            {
                return virtualHeadIcons;
            }
            set
            {
                // Setting this replaces the whole object, and its position 9 pairs with mask 512.
                // Changes made inside the existing instance are not visible to this setter.
                SetProperty(ref virtualHeadIcons, value, 9);
                NotifyPropertyChanged("VirtualHeadIcons");
            }
        }

        private System.DateTime lastRewardTime;

        public System.DateTime LastRewardTime
        {
            get
            {
                return lastRewardTime;
            }
            set
            {
                SetProperty(ref lastRewardTime, value, 10);
                NotifyPropertyChanged("LastRewardTime");
            }
        }

        private string flagName;

        public string FlagName
        {
            get
            {
                return flagName;
            }
            set
            {
                SetProperty(ref flagName, value, 11);
                NotifyPropertyChanged("FlagName");
            }
        }

        private System.DateTime lastSignInTime;

        public System.DateTime LastSignInTime
        {
            get
            {
                return lastSignInTime;
            }
            set
            {
                SetProperty(ref lastSignInTime, value, 12);
                NotifyPropertyChanged("LastSignInTime");
            }
        }

        private int signInDays;

        public int SignInDays
        {
            get
            {
                return signInDays;
            }
            set
            {
                SetProperty(ref signInDays, value, 13);
                NotifyPropertyChanged("SignInDays");
            }
        }

        private System.DateTime lastTermlyRewardTime;

        public System.DateTime LastTermlyRewardTime
        {
            get
            {
                return lastTermlyRewardTime;
            }
            set
            {
                SetProperty(ref lastTermlyRewardTime, value, 14);
                NotifyPropertyChanged("LastTermlyRewardTime");
            }
        }

        private System.DateTime lastStartGameTime;

        public System.DateTime LastStartGameTime
        {
            get
            {
                return lastStartGameTime;
            }
            set
            {
                SetProperty(ref lastStartGameTime, value, 15);
                NotifyPropertyChanged("LastStartGameTime");
            }
        }

        private bool dailyFirstGame;

        public bool DailyFirstGame
        {
            get
            {
                return dailyFirstGame;
            }
            set
            {
                SetProperty(ref dailyFirstGame, value, 16);
                NotifyPropertyChanged("DailyFirstGame");
            }
        }

        /// <summary>
        /// Same scheme as AccountMessage, widened to 17 bits. For example, after setting Gold
        /// (position 3) and Level (position 5), the mask is 8 | 32 = 40. Only a 64-bit Gold and a
        /// 32-bit Level follow the mask.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // Unlike the byte cast in the smaller messages, this writes dirtyFlags at its own
            // width. Deserialize reads 32 bits, so both sides must keep that width.
            buffer.Write(dirtyFlags);

            if ((dirtyFlags & 1) != 0)
                buffer.Write(UserID);

            if ((dirtyFlags & 2) != 0)
                buffer.Write(Username);

            if ((dirtyFlags & 4) != 0)
                buffer.Write(UserIcon);

            if ((dirtyFlags & 8) != 0)
                buffer.Write(Gold);

            if ((dirtyFlags & 16) != 0)
                buffer.Write(Diamond);

            if ((dirtyFlags & 32) != 0)
                buffer.Write(Level);

            if ((dirtyFlags & 64) != 0)
                buffer.Write(CurrentLevelExp);

            if ((dirtyFlags & 128) != 0)
                buffer.Write(TotalExp);

            if ((dirtyFlags & 256) != 0)
                buffer.Write(CurrentAvatar);

            // The nested object is written whole with WriteObject and comes back through
            // ReadObject, not as a field-level delta.
            if ((dirtyFlags & 512) != 0)
                buffer.WriteObject(VirtualHeadIcons);

            if ((dirtyFlags & 1024) != 0)
                buffer.Write(LastRewardTime);

            if ((dirtyFlags & 2048) != 0)
                buffer.Write(FlagName);

            if ((dirtyFlags & 4096) != 0)
                buffer.Write(LastSignInTime);

            if ((dirtyFlags & 8192) != 0)
                buffer.Write(SignInDays);

            if ((dirtyFlags & 16384) != 0)
                buffer.Write(LastTermlyRewardTime);

            if ((dirtyFlags & 32768) != 0)
                buffer.Write(LastStartGameTime);

            if ((dirtyFlags & 65536) != 0)
                buffer.Write(DailyFirstGame);

            // Resets all 17 bits, so a repeated Serialize with no new assignments sends a mask of
            // zero and nothing else.
            dirtyFlags = 0;
        }

        /// <summary>
        /// Reads the 32-bit mask, then each flagged field in ascending bit order through its
        /// setter. Each assignment raises PropertyChanged.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            int fieldkey = buffer.ReadInt32();

            if ((fieldkey & 1) != 0)
                UserID = buffer.ReadString();

            if ((fieldkey & 2) != 0)
                Username = buffer.ReadString();

            if ((fieldkey & 4) != 0)
                UserIcon = buffer.ReadString();

            if ((fieldkey & 8) != 0)
                Gold = buffer.ReadInt64();

            if ((fieldkey & 16) != 0)
                Diamond = buffer.ReadInt64();

            if ((fieldkey & 32) != 0)
                Level = buffer.ReadInt32();

            if ((fieldkey & 64) != 0)
                CurrentLevelExp = buffer.ReadInt32();

            if ((fieldkey & 128) != 0)
                TotalExp = buffer.ReadInt32();

            if ((fieldkey & 256) != 0)
                CurrentAvatar = buffer.ReadString();

            // A fresh instance from ReadObject replaces the current one, so a listener holding the
            // old VirtualHeadData keeps a detached copy.
            if ((fieldkey & 512) != 0)
                VirtualHeadIcons = buffer.ReadObject<VirtualHeadData>();

            if ((fieldkey & 1024) != 0)
                LastRewardTime = buffer.ReadDateTime();

            if ((fieldkey & 2048) != 0)
                FlagName = buffer.ReadString();

            if ((fieldkey & 4096) != 0)
                LastSignInTime = buffer.ReadDateTime();

            if ((fieldkey & 8192) != 0)
                SignInDays = buffer.ReadInt32();

            if ((fieldkey & 16384) != 0)
                LastTermlyRewardTime = buffer.ReadDateTime();

            if ((fieldkey & 32768) != 0)
                LastStartGameTime = buffer.ReadDateTime();

            // Bit 65536 is the highest mask tested. Any higher bits in the received mask are
            // ignored.
            if ((fieldkey & 65536) != 0)
                DailyFirstGame = buffer.ReadBoolean();
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }
    }

    /// <summary>
    /// Holds the daily reward items keyed by int, sent as a dictionary delta like InventoryMessage.
    /// </summary>
    [MessageCodeGeneration(true, true)]
    public class StateMessage : MarkableObject, IMessage, Dravetix.DataBinding.INotifyPropertyChanged
    {
        public StateMessage()
        {
            dailyRewardItems = new Dravetix.DataBinding.ObservableDictionary<int, DailyRewardItem>();
            _dailyRewardItems = new Dravetix.DataBinding.ObservableDictionary<int, DailyRewardItem>();
        }

        private Dravetix.DataBinding.ObservableDictionary<int, DailyRewardItem> dailyRewardItems;

        private Dravetix.DataBinding.ObservableDictionary<int, DailyRewardItem> _dailyRewardItems;

        /// <summary>
        /// Clears dirtyFlags, then writes the single delta of dailyRewardItems against its
        /// underscore companion.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            dirtyFlags = 0;
            buffer.WriteMessageDictionaryDelta(dailyRewardItems, _dailyRewardItems);
        }

        public void Deserialize(NetBuffer buffer)
        {
            // Applies the received delta to dailyRewardItems, the instance exposed by
            // DailyRewardItems, so bound views see the change.
            buffer.ReadMessageDictionaryDelta(dailyRewardItems);
        }

        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }

        /// <summary>
        /// Always the same instance created in the constructor, since there is no setter.
        /// </summary>
        public Dravetix.DataBinding.ObservableDictionary<int, DailyRewardItem> DailyRewardItems
        {
            get { return dailyRewardItems; }
        }
    }
}
