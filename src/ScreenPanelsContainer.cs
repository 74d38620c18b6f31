/*
 * String names for screens and message boxes, plus one lazily created MessageBoxArgs instance
 * shared by every caller of DummyMsgBoxArgs.
 */
using UnityEngine;

public class ScreenPanelsContainer
{
    /// <summary>
    /// Each value equals its constant's name.
    /// </summary>
    public const string MainMenu = "MainMenu";
    public const string SkinMenu = "SkinMenu";
    public const string GameAssetsMenu = "GameAssetsMenu";
    public const string SignInMenu = "SignInMenu";
    public const string TermlyAvatarMenu = "TermlyAvatarMenu";

    public const string GainedAvatarMessageBox = "GainedAvatarMessageBox";
    public const string SelectPowerUpMessageBox = "SelectPowerUpMessageBox";
    public const string VirtualFindMessageBox = "VirtualFindMessageBox";
    public const string HintMessageBox = "HintMessageBox";

    public const string PauseMessageBox = "PauseMessageBox";
    public const string InGameSelectPowerUpMessageBox = "InGameSelectPowerUpMessageBox";
    public const string InGameVirtualFindMessageBox = "InGameVirtualFindMessageBox";
    public const string GameSettlementMenu = "GameSettlementMenu";
    public const string SoloGameSettlementMenu = "SoloGameSettlementMenu";
    public const string RoyaleStatisticMenu = "RoyaleStatisticMenu";

    public static MessageBoxManager.MessageBoxArgs DummyMsgBoxArgs
    {
        get
        {
            // Created on first read and then reused, so all callers get the same object and
            // changes made through one are seen by the others.
            if (dummyMsgBoxArgs == null)
            {
                dummyMsgBoxArgs = new MessageBoxManager.MessageBoxArgs();
            }

            return dummyMsgBoxArgs;
        }
    }

    private static MessageBoxManager.MessageBoxArgs dummyMsgBoxArgs;

}
