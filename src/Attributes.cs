using UnityEngine;

/// <summary>
/// These carry no data. Unity applies a PropertyAttribute only through a PropertyDrawer registered
/// for it.
/// </summary>
public class RotationAttribute : PropertyAttribute
{

}

public class EnumFlagAttribute : PropertyAttribute
{

}

public class TagAttribute : PropertyAttribute
{

}

public class SortingLayerAttribute : PropertyAttribute
{

}

public class WeaponAttributeNameAttribute : PropertyAttribute
{

}

//Use the [IgnoreInspector] attribute to exclude your private fields from being shown in your custom inspector classes
public class IgnoreInspectorAttribute : PropertyAttribute
{

}
//Use the [ReadOnly] attribute make the field appear, but not editable in the inspector with this attribute.
public class ReadOnlyAttribute : PropertyAttribute
{

}
