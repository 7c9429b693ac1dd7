/*
 * Serializable node describing one saved field by name, type and default value, with nested nodes
 * forming a tree.
 */
using System;

[Serializable]
public class SaveMetaObject {
    public string Name;
    public string Type;
    public string DefaultValue;
    public SaveMetaObject[] ChildObjects;

    public SaveMetaObject() {
        // A new instance starts with an empty child array, not null.
        ChildObjects = new SaveMetaObject[0];
    }
}
