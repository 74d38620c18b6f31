/*
 * Applies a single special material to all renderers under this object and restores their
 * originals, using a nesting count so overlapping requests resolve in order. Each true call adds
 * one and each false call subtracts one. Only the first true call, and a false call that leaves
 * the count at zero or below, actually change the renderers. When restoring, it defers to a
 * SetLockedItemMaterial on the same object whose isUnlock is set, so that component's material is
 * applied instead of the originals. Init builds configs the same way SetLockedItemMaterial does.
 */
using UnityEngine;

public class SetMaterial : MonoBehaviour
{
    public Material specialMaterial;
    public MaterialConfig[] configs;
    [HideInInspector]
    public Material[] specialMaterials;
    /// <summary>
    /// 用于处理特殊材质重入问题，防止出现某些特殊状态下无法取消特殊材质的情况
    /// </summary>
    private int currentTrueFlags;

    public void SetSpecialMaterial(bool flag)
    {
        if (flag)
        {
            // Example: true, true, false leaves the count at 1 and the special material stays on.
            // A second false brings it to 0 and restores the materials.
            if (currentTrueFlags > 0)
            {
                currentTrueFlags++;
                return;
            }
            else
            {
                currentTrueFlags++;
            }
        }
        else
        {
            // An extra false takes the count to -1 and still restores. The next true then brings
            // it to 0, and because the count was not above zero it applies the material.
            currentTrueFlags--;
            if (currentTrueFlags > 0)
            {
                return;
            }
        }

        if (flag)
        {
            foreach (var config in configs)
            {
                config.meshRenderer.sharedMaterials = config.specialMaterials;
            }
        }
        else
        {
            // GetComponent searches only this object, not its children.
            var lockedItemMaterialSetter = gameObject.GetComponent<SetLockedItemMaterial>();
            // Originals return when there is no locked-material component or its isUnlock is
            // false. Otherwise that component's own special material is applied again.
            if (lockedItemMaterialSetter == null || !lockedItemMaterialSetter.isUnlock)
            {
                foreach (var config in configs)
                {
                    config.meshRenderer.sharedMaterials = config.originalMaterial;
                }
            }
            else if (lockedItemMaterialSetter.isUnlock)
            {
                lockedItemMaterialSetter.SetLockedMaterial(true);
            }
        }
    }

    [ContextMenu("Init")]
    public void Init()
    {
        var renderers = GetComponentsInChildren<Renderer>();
        configs = new MaterialConfig[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            configs[i] = new MaterialConfig();
            configs[i].meshRenderer = renderers[i];
            configs[i].originalMaterial = renderers[i].sharedMaterials;
            // Each config receives its own array, sized to that renderer's material count.
            specialMaterials = new Material[configs[i].originalMaterial.Length];
            for (int j = 0; j < specialMaterials.Length; j++)
            {
                specialMaterials[j] = specialMaterial;
            }
            configs[i].specialMaterials = specialMaterials;
        }
    }

    [System.Serializable]
    public class MaterialConfig
    {
        public Renderer meshRenderer;
        public Material[] originalMaterial;
        public Material[] specialMaterials;
    }


}
