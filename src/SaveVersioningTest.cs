/*
 * Inspector harness for versioned saves. It generates meta describing a class layout, saves a deep
 * copy of an instance to a file, and loads a file by converting its values to the target's stored
 * meta before pasting them in with the Meta field skipped.
 */
using UnityEngine;

public class SaveVersioningTest : MonoBehaviour
{
    public TestClass1 Class1;
    public TestClass3 Class2;

    public SaveMeta Meta1;
    public SaveMeta Meta2;

    public SaveMeta dbMeta;

    public string FileName;

    [ContextMenu("Calc Meta 1")]
    void CalcMeta1() {
        Class1.Meta = Utils.GenerateMeta(Class1);
    }

    [ContextMenu("Calc Meta 2")]
    void CalcMeta2() {
        Class2.Meta = Utils.GenerateMeta(Class2);
    }

    [ContextMenu("Calc GameDB Meta")]
    void CalcDbMeta() {
        dbMeta = Utils.GenerateMeta(FindObjectOfType<GameDB>());
    }

    [ContextMenu("Compare Metas")]
    void CompareMetas() {
        Utils.DebugCompareMetas(Meta1, Meta2);
    }

    [ContextMenu("Save Class1 To File")]
    void SaveClass1() {
        // Meta is regenerated before copying so the file carries the current layout.
        Class1.Meta = Utils.GenerateMeta(Class1);
        var copy = Utils.DeepCopyAbstract2(Class1);
        Utils.SaveObjectArrayToFile(copy, "Class1.test");
    }

    [ContextMenu("Save Class2 To File")]
    void SaveClass2() {
        Class2.Meta = Utils.GenerateMeta(Class2);
        var copy = Utils.DeepCopyAbstract2(Class2);
        Utils.SaveObjectArrayToFile(copy, "Class2.test");
    }

    [ContextMenu("Load File To Class1")]
    void LoadToClass1() {
        var saved = Utils.LoadObjectArrayFromFile(FileName);
        // Converts using the Meta currently stored on Class1, which Calc Meta 1 or Save Class1 To
        // File sets; FileName may name either test file.
        var values = Utils.ConvertObject(Class1.Meta, saved);
        Utils.DeepPasteAbstractSkipMeta(ref Class1, values);
    }

    [ContextMenu("Load File To Class2")]
    void LoadToClass2() {
        var saved = Utils.LoadObjectArrayFromFile(FileName);
        var values = Utils.ConvertObject(Class2.Meta, saved);
        Utils.DeepPasteAbstractSkipMeta(ref Class2, values);
    }
}
