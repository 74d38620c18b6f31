/*
 * Holds the display values for one black hole entry: its name, level, star count, icon and icon
 * background. Each setter announces its change through SetProperty.
 */
using Dravetix.DataBinding;
using UnityEngine;

/// <summary>
/// 劫持的黑洞信息
/// </summary>
public class FollowBlackHoleItemModel : BindableObject
{
	private string blackHoleName;
	private int blackHoleLevel;
	/// <summary>
	/// Level and star count are stored and announced as given; no range is checked here.
	/// </summary>
	private int starCount;
	/// <summary>
	/// 伙伴头像
	/// </summary>
	private string blackHoleIcon;
	/// <summary>
	/// 头像背景色
	/// </summary>
	private string blackHoleIconBg;

	public string BlackHoleName {
		get {
			return blackHoleName;
		}
		set {
			SetProperty (ref blackHoleName, value, "BlackHoleName");
		}
	}

	public int BlackHoleLevel {
		get {
			return blackHoleLevel;
		}
		set {
			SetProperty (ref blackHoleLevel, value, "BlackHoleLevel");
		}
	}

	public int StarCount {
		get {
			return starCount;
		}
		set {
			SetProperty (ref starCount, value, "StarCount");
		}
	}

	/// <summary>
	/// 伙伴头像
	/// </summary>
	public string BlackHoleIcon {
		get {
			return blackHoleIcon;
		}
		set {
			SetProperty (ref blackHoleIcon, value, "BlackHoleIcon");
		}
	}

	/// <summary>
	/// 头像背景色
	/// </summary>
	public string BlackHoleIconBg {
		get {
			return blackHoleIconBg;
		}
		set {
			SetProperty (ref blackHoleIconBg, value, "BlackHoleIconBg");
		}
	}
}
