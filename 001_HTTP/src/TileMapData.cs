/*
 * Loads a tile map from XML text into plain serializable fields: map size, tile size, tile layers,
 * object layers and property strings. Both entry points get the text and pass it to _importMap,
 * which fills a map instance passed by ref. One entry point reads a local file synchronously; the
 * other fetches the text with a WWW request inside a coroutine. Tile layer data is base64 text
 * holding zlib-compressed 32-bit integers, which ReadAsBase64 unpacks. Spawn points, end point,
 * item counts and item flags are not set here and keep their defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using Ionic.Zlib;

[System.Serializable]
public class TileMapData {

    public string name;
    public int width;
    public int height;
    public int tilewidth;
    public int tileheight;
    public Vector2 endPoint;
    public Vector2 spawnPoint;
    /// <summary>
    /// Stays facing left unless other code assigns a direction.
    /// </summary>
    public Vector2 spawnDirection = Vector2.left;
    public List<Vector2> mpSpawnPoint;

    public int coinCount;
    public int letterCount;
    public int moonstoneCount;
    
    public bool itemDashShow = true;
    public bool itemSpringShow = true;
    public bool itemSlowShow = true;
    public bool itemShieldShow = true;

    public TileLayer[] layer;
    public TileObjectLayer[] objectGroup;
    /// <summary>
    /// Each entry is "name:value"; for example, a property named speed with value 2 becomes
    /// "speed:2".
    /// </summary>
    public List<string> properties;

    /// <summary>
    /// Blocking read from the file system, and the only entry point that creates the mpSpawnPoint
    /// list. Parse errors propagate to the caller.
    /// </summary>
    public static TileMapData ImportMap(string path) {
        TileMapData map = new TileMapData();
        map.mpSpawnPoint = new List<Vector2>();
        string strData = File.ReadAllText(path);
        _importMap(ref map, strData);
        return map;
    }

    /// <summary>
    /// Must be run with StartCoroutine. The result reaches the caller through onLoadComplete, which
    /// each branch calls once, passing null after a network error or a parse error.
    /// </summary>
    public static IEnumerator ImportMap(string path, System.Action<TileMapData> onLoadComplete) {

        TileMapData map = new TileMapData();

        WWW www = new WWW(path);

        yield return www;

        // Error and text are copied out before Dispose, because the request is not touched after
        // it.
        string error = www.error, text = www.text;
        www.Dispose();
        if (!string.IsNullOrEmpty(error)) {
            onLoadComplete(null);

        } else {

            // A map that does not parse is reported as a failed load.
            try {
                _importMap(ref map, text);
            } catch (System.Exception) {
                map = null;
            }
            onLoadComplete(map);
        }
    }

    public static void _importMap(ref TileMapData map, string strData)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities referenced by the text are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(strData);

        // A missing attribute or a non-numeric value throws here; the coroutine path turns that
        // into a null map.
        map.width = int.Parse(xmlDoc.DocumentElement.Attributes["width"].Value);
        map.height = int.Parse(xmlDoc.DocumentElement.Attributes["height"].Value);

        map.tilewidth = int.Parse(xmlDoc.DocumentElement.Attributes["tilewidth"].Value);
        map.tileheight = int.Parse(xmlDoc.DocumentElement.Attributes["tileheight"].Value);

        // This replaces the sizes just read, so tilewidth and tileheight are 48 for every map,
        // whatever the file says.
        map.tilewidth = 48;
        map.tileheight = 48;

        XmlNodeList nodeList = xmlDoc.SelectNodes("map/layer");

        map.layer = new TileLayer[nodeList.Count];

        //---------------------------------------
        //레이어 정보
        for (int i = 0; i < nodeList.Count; i++) {
            TileLayer layer = new TileLayer();
            layer.name = nodeList[i].Attributes["name"].Value;
            // Each layer needs a data child whose text is base64; if that child is missing, the
            // InnerText access throws.
            layer.data = ReadAsBase64(nodeList[i]["data"].InnerText);

            map.layer[i] = layer;

            //-----------------------------------------
            //Layer Properties 기본 정보
            XmlNodeList layerProNodeList;
            layerProNodeList = nodeList[i].SelectNodes("properties/property");
            map.layer[i].properties = new List<string>();
            foreach (XmlNode proNode in layerProNodeList) {
                map.layer[i].properties.Add(proNode.Attributes["name"].Value + ":" + proNode.Attributes["value"].Value);
            }
        }

        //--------------------------------------
        //오브젝트 레이어 정보;;
        nodeList = xmlDoc.SelectNodes("map/objectgroup");

        map.objectGroup = new TileObjectLayer[nodeList.Count];

        for (int i = 0; i < nodeList.Count; i++) {
            TileObjectLayer objectLayer = new TileObjectLayer();
            objectLayer.name = nodeList[i].Attributes["name"].Value;

            XmlNodeList objectNodeList = nodeList[i].SelectNodes("object");
            objectLayer.objects = new TileObject[objectNodeList.Count];

            for (int j = 0; j < objectNodeList.Count; j++) {
                TileObject to = new TileObject();
                if (objectNodeList[j].Attributes["name"] != null) {
                    to.name = objectNodeList[j].Attributes["name"].Value;
                }
                // An object without a gid gets tile ID 0, and an object without a name keeps a
                // null name.
                if (((XmlElement)objectNodeList[j]).HasAttribute("gid")) {
                    to.tileID = int.Parse(objectNodeList[j].Attributes["gid"].Value);
                } else {
                    to.tileID = 0;
                }

                // The x, y, width and height attributes are all required and go straight into the
                // rect.
                to.tileRect = new Rect(float.Parse(objectNodeList[j].Attributes["x"].Value), float.Parse(objectNodeList[j].Attributes["y"].Value),
                    float.Parse(objectNodeList[j].Attributes["width"].Value), float.Parse(objectNodeList[j].Attributes["height"].Value));

                XmlNodeList objectProNodeList;
                objectProNodeList = objectNodeList[j].SelectNodes("properties/property");
                to.properties = new List<string>();
                foreach (XmlNode proNode in objectProNodeList) {
                    to.properties.Add(proNode.Attributes["name"].Value + ":" + proNode.Attributes["value"].Value);
                }

                objectLayer.objects[j] = to;

            }//for

            map.objectGroup[i] = objectLayer;
        }



        //-----------------------------------------
        //Map Properties 기본 정보
        nodeList = xmlDoc.SelectNodes("map/properties/property");
        map.properties = new List<string>();
        foreach (XmlNode proNode in nodeList) {
            map.properties.Add(proNode.Attributes["name"].Value + ":" + proNode.Attributes["value"].Value);
        }//for
    }

    /// <summary>
    /// Decodes the base64 text, inflates it as a zlib stream and reads consecutive little-endian
    /// 32-bit integers, one per tile, in the order they appear.
    /// </summary>
    private static int[] ReadAsBase64(string dataString)
    {

        // Trailing line breaks are trimmed before decoding.
        dataString = dataString.TrimEnd(new char[] { '\r', '\n' });
        List<int> map_data_list = new List<int>();

        Stream inputStream = new MemoryStream(System.Convert.FromBase64String(dataString), false);
        Stream inputZStream = new ZlibStream(inputStream, CompressionMode.Decompress, false);

        using (inputZStream)
        using (BinaryReader br = new BinaryReader(inputZStream))
        {
            try {
                // This condition never becomes false. The loop ends when ReadInt32 throws at end
                // of stream and the empty catch swallows the exception, so a remainder under four
                // bytes is dropped. For example, 4096 decompressed bytes yield 1024 entries. Any
                // other read error also ends the loop and returns what was read so far.
                while (br != null) {
                    map_data_list.Add(br.ReadInt32());
                }
            }
            catch {
            }
        }

        return map_data_list.ToArray();
    }
}
