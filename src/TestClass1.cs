using System;
using System.Collections.Generic;

/// <summary>
/// An earlier layout of TestClass3 for save-format tests: files saved from one load into the other.
/// </summary>
[Serializable]
public class TestClass1 {
    public SaveMeta Meta;
    public int intVal;
    public CrewClassDB.ClassType enumVal;
    public TestClass2 classVal;
    public List<int> intList;
}
