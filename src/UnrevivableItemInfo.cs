/*
 * An item that applies the locked material on start when it is not unlocked, and can carry hanging
 * items. When it starts to fall, it hands each hanging item to physics and clears that item's
 * isHangUp flag. When it stops falling, it makes them kinematic without gravity again and leaves
 * isHangUp false. GetItemIsHangUp reports this item's own flag.
 */
using UnityEngine;

public class UnrevivableItemInfo : ItemInfo
{
    #region 悬浮皮肤
    /// <summary>
    /// Read through Length when falling starts or stops, so the array must not be null. Null
    /// entries are skipped, and each entry needs a Rigidbody.
    /// </summary>
    public UnrevivableItemInfo[] hangItem;
    public bool isHangUp = false;
    #endregion

    public override void OnStart()
    {
        base.OnStart();
        if (!unlocked)
        {
            var setLockedMaterial = GetComponent<SetLockedItemMaterial>();
            if (setLockedMaterial)
                setLockedMaterial.SetLockedMaterial(true);
        }
    }

    public override bool StartFallDown(int layer)
    {
        //有挂件，故悬浮皮肤的的脚本执行
        if (hangItem.Length > 0)
            HangItemsFallDown();
        // Hanging items are released before the base fall starts. On stop, the order is reversed:
        // the base stops first, then the items are frozen.
        return base.StartFallDown(layer);
    }
    //悬浮皮肤的
    public override void StopFallDown(int layer)
    {
        base.StopFallDown(layer);
        if (hangItem.Length > 0)
            HangItemsStopFallDown();
    }

    public void HangItemsFallDown()
    {
        foreach(var item in hangItem)
        {
            if (item == null)
                continue;
            var rig = item.GetComponent<Rigidbody>();
            rig.isKinematic = false;
            rig.useGravity = true;
            item.isHangUp = false;
        }
    }

    public void HangItemsStopFallDown()
    {
        foreach (var item in hangItem)
        {
            if (item == null)
                continue;
            var rig = item.GetComponent<Rigidbody>();
            rig.isKinematic = true;
            rig.useGravity = false;
        }
    }

    public override bool GetItemIsHangUp()
    {
        return isHangUp;
    }
}
