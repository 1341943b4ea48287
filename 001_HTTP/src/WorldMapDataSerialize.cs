/*
 * Holds a serialized world-map layout as a ScriptableObject asset. WorldMapData carries size,
 * depth, line width and sprites, plus raw objects that each group sprite, prefab and level
 * entries. All entries share WMObject's position, rotation, scale and depth, and level entries add
 * a level ID, road points and road length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMapDataSerialize : ScriptableObject {
    public WorldMapData worldMapData;
}

[Serializable]
public class WorldMapData {
    public float width;
    public float height;
    public int maxDepth;
    public float lineWidth = 0.3f;
    public List<Sprite> sprites;
    public List<WMRawObject> rawObjects;
}

[Serializable]
public class WMRawObject {
    public int id;
    public List<WMBGObject> bg_objects;
    public List<WMBGPrefabObject> bgprefab_objects;
    public List<WMLevelObject> level_objects;
}

[Serializable]
public class WMObject {
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
    public int depth;
}

[Serializable]
public class WMBGObject : WMObject {
    public int spriteID;
}

[Serializable]
public class WMBGPrefabObject : WMObject {
    public GameObject prefab;
}

[Serializable]
public class WMLevelObject : WMObject {
    public int levelID;
    public List<Vector3> road;
    public float roadLength;
}
