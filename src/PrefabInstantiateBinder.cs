/*
 * Shows one prefab instance under content, chosen by a name bound from the data context at path.
 * The PrefabName setter only flags a change, and the next Update does the load, so several changes
 * within one frame cause a single load of the last name.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.DataBinding;

public class PrefabInstantiateBinder : MonoBehaviour {

    public string path;

    public string basePath = "BlackHoles/";

    public Transform content;

    Dravetix.DataBinding.IBinding binding;
    IDataContext dataContext;

    string prefabName;
    public string PrefabName
    {
        get { return prefabName; }
        set
        {
            // Setting the same name again does not reload.
            if (value == prefabName)
                return;
            prefabName = value;

            dirty = true;
        }
    }

    bool dirty;

    GameObject currentModel;
    // Use this for initialization
    void Start()
    {
        CreateBinding();
    }

    // Update is called once per frame
    void Update () {
	    if(dirty)
        {
            LoadPrefab(prefabName);
            dirty = false;
        }
    }

    void OnDestroy()
    {
        BindingUtility.RemoveBinding(binding, dataContext);
    }
    
    void CreateBinding()
    {
        binding = new Dravetix.DataBinding.Binding(path, this, "PrefabName");
        BindingUtility.AddBinding(binding, transform, out dataContext);
    }

    /// <summary>
    /// Load prefab by its name.
    /// </summary>
    /// <param name="name">Prefab name.</param>
    void LoadPrefab(string name)
    {
        if(currentModel != null)
        {
            Destroy(currentModel);
        }

        // The name is appended to basePath, so "Foo" with the default basePath gives the Resources
        // path "BlackHoles/Foo"; the previous instance has already been destroyed above.
        var prefab = Resources.Load<GameObject>(basePath + name);
        GameObject go = Instantiate(prefab);

        go.transform.SetParent(content);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        // GetComponentsInChildren includes the root as well, so the whole instance takes the
        // content object's layer.
        Transform[] allChildren = go.GetComponentsInChildren<Transform>();
        foreach (var child in allChildren)
        {
            child.gameObject.layer = content.gameObject.layer;
        }

        PlayerItem item = go.GetComponent<PlayerItem>();
        if(item != null)
        {
            item.InitPlayerPrefab(false);
        }
        currentModel = go;
    }
}
