/*
 * Unit tests for library code that works without the game's scenes: tile map import, WEventSystem,
 * WAttributeVariable, HTTP.FormPart and HTTP.Request, ShuffleWithIndexRef, Interval and
 * LateUpdaterArg1. Most tests build their input in code and check the outputs at once; the map
 * tests go through a temporary file and the request test through a local HttpListener on its own
 * thread. The assembly-wide attribute turns off parallel runs, so tests in every class of the
 * assembly run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zlib;
using System.Net;
using System.Threading;
using IntervalTree;
using WEvent;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LibraryTests
{
	/// <summary>
	/// Encodes tile ids as a layer's data: each id as 4 bytes in BitConverter's machine byte order,
	/// the bytes zlib-compressed, then base64. Layer(0, 62, 0, 1, 1, 1) thus packs 24 raw bytes.
	/// </summary>
	static string Layer(params int[] gids)
	{
		var raw = new MemoryStream();
		foreach (var g in gids) raw.Write(BitConverter.GetBytes(g), 0, 4);
		return Convert.ToBase64String(ZlibStream.CompressBuffer(raw.ToArray()));
	}

	/// <summary>
	/// Builds map XML with the given map attributes, one 3 by 2 "ground" layer of six tile ids, and
	/// an object group holding a tile object (gid 70, named, with a property) and a plain rectangle
	/// with no gid or name. The newline before the closing data tag means the importer has to
	/// accept trailing whitespace after the encoded text.
	/// </summary>
	static string Map(string mapAttrs) =>
		"<map " + mapAttrs + "><properties><property name=\"time\" value=\"30\"/></properties>" +
		"<layer name=\"ground\" width=\"3\" height=\"2\"><properties><property name=\"speed\" value=\"3\"/></properties>" +
		"<data encoding=\"base64\" compression=\"zlib\">" + Layer(0, 62, 0, 1, 1, 1) + "\n</data></layer>" +
		"<objectgroup name=\"obj\"><object name=\"start\" gid=\"70\" x=\"48\" y=\"0\" width=\"48\" height=\"48\"><properties><property name=\"group\" value=\"2\"/></properties></object>" +
		"<object x=\"0\" y=\"48\" width=\"10\" height=\"20\"/></objectgroup></map>";

	[Fact]
	public void ImportMapReadsLayersObjectsAndProperties()
	{
		var path = Path.GetTempFileName();
		File.WriteAllText(path, Map("width=\"3\" height=\"2\" tilewidth=\"32\" tileheight=\"32\""));
		var map = TileMapData.ImportMap(path);
		Assert.Equal(3, map.width);
		// Expects 48 although the map attribute says 32, so tilewidth is not taken straight from
		// that attribute.
		Assert.Equal(48, map.tilewidth);
		Assert.Equal(new[] { 0, 62, 0, 1, 1, 1 }, map.layer[0].data);
		// Properties come back as "name:value" strings.
		Assert.Equal("speed:3", map.layer[0].properties.Single());
		var objs = map.objectGroup[0].objects;
		Assert.Equal(70, objs[0].tileID);
		Assert.Equal("start", objs[0].name);
		Assert.Equal("group:2", objs[0].properties.Single());
		// An object without a gid reads as tile id 0 with a null name, and keeps its own height of
		// 20.
		Assert.Equal(0, objs[1].tileID);
		Assert.Null(objs[1].name);
		Assert.Equal(20f, objs[1].tileRect.height);
		Assert.Equal("time:30", map.properties.Single());
	}

	[Fact]
	public void ImportMapWithoutAMapAttributeFails()
	{
		var path = Path.GetTempFileName();
		File.WriteAllText(path, Map("width=\"3\" tilewidth=\"32\" tileheight=\"32\""));
		// Only the height attribute is left out; any exception counts as the expected failure.
		Assert.ThrowsAny<Exception>(() => TileMapData.ImportMap(path));
	}

	[Fact]
	public void EventListenersTakeArgumentsAndAreRemovedAndPersist()
	{
		var events = new WEventSystem<string>();
		int sum = 0;
		Action<int, int> add = (a, b) => sum += a + b;
		events.AddEventListener("add", add);
		// The true argument marks this listener to be kept through Cleanup.
		events.AddEventListener("keep", () => sum += 100, true);
		events.TriggerEvent("add", 2, 3);
		Assert.Equal(5, sum);
		// A second listener with a different signature under a name already in use must throw.
		Assert.ThrowsAny<Exception>(() => events.AddEventListener<string>("add", s => { }));
		events.RemoveEventListener("add", add);
		events.TriggerEvent("add", 2, 3);
		Assert.Equal(5, sum);
		// Removing the last listener of a name removes the name itself.
		Assert.False(events.Contains("add"));
		events.Cleanup();
		events.TriggerEvent("keep");
		// 5 from the first trigger plus 100 from the kept listener after Cleanup gives 105.
		Assert.Equal(105, sum);
	}

	[Fact]
	public void AnAttributeVariableReadsAndSetsItsKeyAndTellsOnlyOfAChange()
	{
		var table = new Dictionary<string, int> { { "gold", 5 } };
		var gold = new BraraLio.WAttributeVariable<int>(table, "gold");
		var told = new List<int>();
		gold.ValueChanged += (map, key, value) => told.Add(value);
		Assert.Equal(5, gold.Value);
		// Setting the value it already has raises no ValueChanged, so only the change to 7 is
		// told.
		gold.Value = 5;
		gold.Value = 7;
		Assert.Equal(7, table["gold"]);
		Assert.Equal(new[] { 7 }, told);
	}

	[Fact]
	public void FormPartReadsAcrossTheHeaderAndContents()
	{
		var part = new HTTP.FormPart("f", "text/plain", "B", new MemoryStream(Encoding.ASCII.GetBytes("hello")));
		// Length covers the header and the 5 content bytes, so the header length is the rest.
		int headerLength = (int)part.Length - 5;
		var buffer = new byte[part.Length + 10];
		int first = part.Read(buffer, 0, headerLength - 2);
		// Asks for 10 but gets 7: the 2 header bytes the first read left plus the 5 content bytes,
		// after which the part ends.
		int second = part.Read(buffer, first, 10);
		Assert.Equal(headerLength - 2, first);
		Assert.Equal(7, second);
		Assert.Equal("hello", Encoding.ASCII.GetString(buffer, headerLength, 5));
		// The header opens with CRLF, two dashes, the boundary "B" and CRLF.
		Assert.StartsWith("\r\n--B\r\n", Encoding.ASCII.GetString(buffer, 0, 7));
	}

	[Fact]
	public void ShuffleWithIndexRefKeepsTheIndexMapTrue()
	{
		var original = Enumerable.Range(0, 20).Select(i => "v" + i).ToList();
		var list = new List<string>(original);
		var map = list.ShuffleWithIndexRef();
		// The returned map gives, for each new position i, the index in the original list whose
		// value now sits at i.
		for (int i = 0; i < list.Count; i++) Assert.Equal(original[map[i]], list[i]);
		Assert.Empty(new List<int>().ShuffleWithIndexRef());
	}

	[Fact]
	public void IntervalsCompareOverlapAndRejectAReversedRange()
	{
		var a = new Interval<int>(1, 3);
		// Ends are closed: <1, 3> overlaps <3, 5> on the shared 3 and contains 3 itself.
		Assert.True(a.Overlaps(new Interval<int>(3, 5)));
		Assert.False(a.Overlaps(new Interval<int>(4, 5)));
		Assert.True(new Interval<int>(0, 5).Contains(a));
		Assert.True(a.Contains(3));
		var sorted = new List<Interval<int>> { new Interval<int>(1, 3), new Interval<int>(0, 9), new Interval<int>(1, 5) };
		sorted.Sort();
		// Sorting puts the lower start first and, on equal starts, the longer interval first, so
		// <1, 5> comes before <1, 3>.
		Assert.Equal("<0, 9> <1, 5> <1, 3>", string.Join(" ", sorted));
		Assert.Throws<ArgumentException>(() => new Interval<int>(2, 1));
	}

	[Fact]
	public void LateUpdaterRunsQueuedActionsInTheLateUpdate()
	{
		Play.Start();
		var got = new List<object>();
		LateUpdaterArg1.Instance.AddAction(o => { got.Add(o); LateUpdaterArg1.Instance.AddAction(got.Add, "again"); }, "first");
		// AddAction only queues; nothing runs until a frame has passed.
		Assert.Empty(got);
		GameHost.Frame();
		// One frame runs the queued action and also the one it queued while running.
		Assert.Equal(new object[] { "first", "again" }, got);
	}

	[Fact]
	public void RequestSendsItsHeaderAndBodyAndARefusedOneSetsItsException()
	{
		var listener = new HttpListener();
		int port = Server.ClosedPort();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		string header = null, body = null;
		// Serves exactly one request; GetContext blocks until the client's request arrives.
		var serve = new Thread(() =>
		{
			var ctx = listener.GetContext();
			header = ctx.Request.Headers["X-Test"];
			body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			var answer = Encoding.UTF8.GetBytes("pong");
			ctx.Response.OutputStream.Write(answer, 0, answer.Length);
			ctx.Response.Close();
		});
		serve.Start();
		var request = new HTTP.Request("post", "http://127.0.0.1:" + port + "/x", Encoding.UTF8.GetBytes("ping"));
		request.AddHeader("X-Test", "yes");
		// Send returns before the exchange is over, so the loop below polls isDone.
		request.Send();
		while (!request.isDone) Thread.Sleep(5);
		// Joined before the asserts so the header and body the thread stored are set.
		serve.Join();
		listener.Stop();
		Assert.Equal("yes", header);
		Assert.Equal("ping", body);
		Assert.Equal("pong", request.response.Text);

		// A fresh port with no listener started on it; the send must end with its exception set.
		var refused = new HTTP.Request("post", "http://127.0.0.1:" + Server.ClosedPort() + "/x", new byte[0]);
		refused.Send();
		while (!refused.isDone) Thread.Sleep(5);
		Assert.NotNull(refused.exception);
	}
}
