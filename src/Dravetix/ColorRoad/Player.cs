/*
 * Player profile fields backed by a PlayerMessage. Each property reads the message field, and each
 * setter calls MarkableObject.SetProperty with the current value, the new value, a lambda that
 * stores it and a slot index. The indices run from 0 to 16, one per property in declaration order,
 * with none repeated. GetMessageBuffer serializes the message with whatever values the setters
 * have stored.
 */
using System;
using Lidgren.Network;
using UnityEngine;

namespace Dravetix.ColorRoad
{
    public class Player : MarkableObject
    {
        PlayerMessage message;
        
        public Player()
        {
            message = new PlayerMessage();
        }
        
        /// <summary>
        /// Builds a new outgoing message from the network client and writes every field of the
        /// wrapped message into it.
        /// </summary>
        public NetBuffer GetMessageBuffer ()
        {
            var outMsg = NetworkCore.Instance.Client.CreateMessage();
            message.Serialize(outMsg);
            return outMsg;
        }		
        public string UserID 
        {
            get => message.UserID; 
            // Slot index 0; the other properties use 1 to 16, so a new property would take an
            // unused number.
            set => SetProperty (message.UserID, value, x => message.UserID = x, 0); 
        }
        public string Username 
        {
            get => message.Username; 
            set => SetProperty (message.Username, value, x => message.Username = x, 1); 
        }
        public string UserIcon 
        {
            get => message.UserIcon; 
            set => SetProperty (message.UserIcon, value, x => message.UserIcon = x, 2); 
        }
        public long Gold 
        {
            get => message.Gold; 
            set => SetProperty (message.Gold, value, x => message.Gold = x, 3); 
        }
        public long Diamond 
        {
            get => message.Diamond; 
            set => SetProperty (message.Diamond, value, x => message.Diamond = x, 4); 
        }
        public int Level 
        {
            get => message.Level; 
            set => SetProperty (message.Level, value, x => message.Level = x, 5); 
        }
        public int CurrentLevelExp 
        {
            get => message.CurrentLevelExp; 
            set => SetProperty (message.CurrentLevelExp, value, x => message.CurrentLevelExp = x, 6); 
        }
        public int TotalExp 
        {
            get => message.TotalExp; 
            set => SetProperty (message.TotalExp, value, x => message.TotalExp = x, 7); 
        }
        public string CurrentAvatar 
        {
            get => message.CurrentAvatar; 
            set => SetProperty (message.CurrentAvatar, value, x => message.CurrentAvatar = x, 8); 
        }

        public VirtualHeadData VirtualHeadIcons
        {
            get => message.VirtualHeadIcons; 
            set => SetProperty (message.VirtualHeadIcons, value, x => message.VirtualHeadIcons = x, 9); 
        }
        
        public DateTime LastRewardTime
        {
            get => message.LastRewardTime; 
            set => SetProperty (message.LastRewardTime, value, x => message.LastRewardTime = x, 10); 
        }
        public string FlagName
        {
            get => message.FlagName;
            set  => SetProperty(message.FlagName, value, x => message.FlagName = x, 11);
        }
        /// <summary>
        /// Properties with slot indices 12 to 16 follow the same pattern, written on one line each.
        /// </summary>
        public DateTime LastSignInTime { get => message.LastSignInTime; set => SetProperty(message.LastSignInTime, value, x => message.LastSignInTime = x, 12); }
        public int SignInDays { get => message.SignInDays; set => SetProperty(message.SignInDays, value, x => message.SignInDays = x, 13); }
        public DateTime LastTermlyRewardTime { get => message.LastTermlyRewardTime; set => SetProperty(message.LastTermlyRewardTime, value, x => message.LastTermlyRewardTime = x, 14); }
        public DateTime LastStartGameTime { get => message.LastStartGameTime; set => SetProperty(message.LastStartGameTime, value, x => message.LastStartGameTime = x, 15); }
        public bool DailyFirstGame { get => message.DailyFirstGame; set => SetProperty(message.DailyFirstGame, value, x => message.DailyFirstGame = x, 16); }
    }
}
