using System;

/// <summary>
/// Describes the saved layout of a type: its name and one SaveMetaObject per saved field. Saves
/// carry it so that files written with one layout can be read into another.
/// </summary>
[Serializable]
public class SaveMeta {
    public string Type;
    public SaveMetaObject[] Objects;

    public SaveMeta() {
        Type = string.Empty;
        Objects = new SaveMetaObject[0];
    }
}
