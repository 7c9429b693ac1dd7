/*
 * Serializable test types covering the field kinds the save round trip handles: int, float, enum,
 * string, nested class, lists and arrays. TestClass3 also carries its SaveMeta.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class TestClass2 {
    public string strVal;
    public List<int> intList;
}

[Serializable]
public class TestClass3 {
    public SaveMeta Meta;
    public int intVal;
    public CrewClassDB.ClassType enumVal;
    public TestClass2 classVal;
    public List<TestClass2> classList;
    public List<int> intList;
    public TestClass2[] classArray;
    public List<float> floatList;
    public float[] floatArray;
}
