/*
 * Compile-time constants for game limits, costs, counts, text formats and a heart refill time,
 * shared across the game code; none of them changes at runtime.
 */
using System;
using UnityEngine;

namespace Dravetix.ColorRoad
{
     public static class Config
     {
          public const int MaxItemCount = 9999;
          public const int MaxDailyHeartContainerBuyCount = 10;
          public const int MaxHeartCapacity = 99;
          public const int ReviveCostCNY = 2;
          public const int FreeReviveLevel = 2;
          public const int StoryLevelReviveMaxCount = 30000;
          public const int SequenceGachaBoxCount = 10;
          public const int UnlockCrushStoryLevel = 8;
          public const string defaultIcon = "Icon_juese_touxiang_1";
          public const int LadderGroupRankEnd = 49;
		public const int MaxMailCapacity = 30;
		public const int DefaultHeartBuyCount = 3;


		public const int MaxDailyRewardDays = 7;
          public const int MaxEndlessGachabox = 4;
          public const int MaxOpenGachaboxAmount = 1;
          public const int EndlessUseHesrt = 30;
          public const float BackButtonAdsP = 0.5f;
          public const int WeeksCardValidity = 7;

          /// <summary>
          /// Minimum lengths, in characters, for account and password input.
          /// </summary>
          public const int AccountMinLength = 6;
          public const int PasswordMinLength = 8;

          /// <summary>
          /// Declared static readonly rather than const because a TimeSpan cannot be a constant;
          /// the value is six minutes.
          /// </summary>
          public static readonly TimeSpan HeartRefillTime = TimeSpan.FromMinutes(6);
          public const int ReviveCostDiamond = 25;
          public const int ReviveCost = 0;

          public const int MaxSkillConfigCount = 7;
          public const int FragmentStackNumber = 10;
          public const int MaxInventoryCellCount = 30;
          public const int AlchemyGlodCost = 20;

          public const int CostContainer = 45;

          /// <summary>
          /// Format string taking one argument, {0}, placed inside the message text.
          /// </summary>
          public const string NewWeaponComposeMessageDes = "你解锁了{0}的掉落！";
		/// <summary>
		/// Format string with three arguments: {0} is the quad name, {1} a color and {2} the text
		/// shown after the icon.
		/// </summary>
		public const string InShopIconDes = "<color=\"#00000000\"><quad name={0} size=70 /></color><color={1}>{2}</color>";

		public const int NormalRewardSpan = 5;

          public const int VirtualHeadCount = 4;
          public const int VirtualHeadContainerCount = 200;
          public const string playerDefaultName = "高手请改名";
     }
}
