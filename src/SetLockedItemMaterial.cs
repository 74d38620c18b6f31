/*
 * Switches every renderer under this object between its original materials and a single special
 * material. Init, run from the context menu, records each renderer's shared materials and builds
 * an equal-length array filled with specialMaterial. SetLockedMaterial then assigns one set or the
 * other and stores the flag in isUnlock, which SetMaterial reads when it restores materials.
 * configs must be built by Init before SetLockedMaterial is called.
 */
using UnityEngine;

public class SetLockedItemMaterial : MonoBehaviour
{
    public Material specialMaterial;
    public MaterialConfig[] configs;
    [HideInInspector]
    public Material[] specialMaterials;
    public bool isUnlock = false;

    /// <summary>
    /// Passing true applies the special materials and sets isUnlock to true. Passing false restores
    /// the arrays recorded by Init. The item classes in this document call it with true when the
    /// item is not unlocked.
    /// </summary>
    public void SetLockedMaterial(bool flag)
    {
        isUnlock = flag;
        if (flag)
        {
            foreach (var config in configs)
            {
                config.meshRenderer.sharedMaterials = config.specialMaterials;
            }
        }
        else
        {

            foreach (var config in configs)
            {
                config.meshRenderer.sharedMaterials = config.originalMaterial;
            }
        }
    }

    [ContextMenu("Init")]
    public void Init()
    {
        var renderers = GetComponentsInChildren<Renderer>();
        // configs is replaced as a whole. GetComponentsInChildren also includes this object's own
        // renderer. With no renderers, configs is empty and SetLockedMaterial changes nothing.
        configs = new MaterialConfig[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            configs[i] = new MaterialConfig();
            configs[i].meshRenderer = renderers[i];
            // Recorded when Init runs, so Init must run again after the renderers' materials are
            // changed.
            configs[i].originalMaterial = renderers[i].sharedMaterials;
            // Rebuilt for each renderer and kept with it, so each renderer keeps its own material
            // count.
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
