using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.Net;
using Xunit;

namespace RemoteAgent.Tests;

public class FileTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "filetests-" + Guid.NewGuid().ToString("N"));

    public FileTests() { Directory.CreateDirectory(dir); }

    public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

    [Fact]
    public void PathsMustBeAbsoluteNamesOnlyAndShortEnough()
    {
        Assert.True(FsPath.IsAllowed(@"C:\"));
        Assert.True(FsPath.IsAllowed(@"d:\Users\김\Desktop"));
        foreach (var bad in new[] { null, "", @"C:\a\..\Windows", @"C:\.\a", @"\\server\share", @"\\?\C:\a",
                                    @"C:relative", @"\rooted", @"C:\a\\b", @"C:\a\", "C:/a", "rel" })
            Assert.False(FsPath.IsAllowed(bad), bad);
        string tooLong = @"C:\" + new string('a', 200) + @"\" + new string('b', 100);
        Assert.False(FsPath.IsAllowed(tooLong));
        Assert.True(FsPath.IsWellFormed(tooLong));
        if (Path.DirectorySeparatorChar == '/')
        {
            Assert.True(FsPath.IsAllowed("/") && FsPath.IsAllowed(dir));
            Assert.False(FsPath.IsAllowed(dir + "/../etc"));
        }
    }

    [Fact]
    public void NamesAndRelsRefuseSeparatorsTraversalAndDevices()
    {
        Assert.True(FsPath.IsValidName("보고서 v2.hwp"));
        foreach (var bad in new[] { null, "", ".", "..", "a/b", @"a\b", "a:b", "x?", "a*", "tab\t", "nul.txt", "COM1", "dot.", "space " })
            Assert.False(FsPath.IsValidName(bad), bad);
        Assert.True(FsPath.IsValidRel(@"Photos\2024\a.jpg"));
        foreach (var bad in new[] { "", @"\a", @"a\", @"a\\b", @"a\..\b" })
            Assert.False(FsPath.IsValidRel(bad), bad);
        Assert.Equal(@"C:\a\b", FsPath.Combine(@"C:\", @"a\b"));
        Assert.Equal(@"C:\x\a", FsPath.Combine(@"C:\x", "a"));
        if (Path.DirectorySeparatorChar == '/')
            Assert.Equal("/tmp/x/a/b", FsPath.Combine("/tmp/x", @"a\b"));
    }

    [Fact]
    public void IdsAreOwnedByExactlyOneSide()
    {
        uint agent = FileIds.Next(FileSide.Agent), tech = FileIds.Next(FileSide.Technician);
        Assert.Equal((true, false, false, true),
            (FileIds.Owns(FileSide.Agent, agent), FileIds.Owns(FileSide.Technician, agent),
             FileIds.Owns(FileSide.Agent, tech), FileIds.Owns(FileSide.Technician, tech)));
    }

    [Fact]
    public void ExplorerServesMkdirRenameListAndPullAndRefusesBadPaths()
    {
        var replies = new List<IDictionary<string, object>>();
        string? pulled = null;
        var host = new FsHost(json => replies.Add(Protocol.Parse(json)), (string p, FileStream f, int rid, out uint id) =>
        {
            f.Dispose(); pulled = p; id = 0x80000042u; return null;
        });
        var events = new List<string>();
        host.OpenChanged += open => events.Add("open:" + open);
        host.PullStarted += name => events.Add("pull:" + name);
        host.PullEnded += () => events.Add("pulled");
        int rid = 0;
        IDictionary<string, object> Req(string op, params string[] kv)
        {
            var args = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2) args[kv[i]] = kv[i + 1];
            host.OnRequest(Protocol.Parse(FsMessages.Request(++rid, op, args)));
            Assert.Equal((long)rid, Convert.ToInt64(replies.Last()["rid"]));
            return replies.Last();
        }
        string? Reason(IDictionary<string, object> r) => (bool)r["ok"] ? null : (string)r["reason"];

        Assert.Equal("denied", Reason(Req("list", "path", dir)));   // not opened yet
        host.OnOpen();
        Assert.Null(Reason(Req("mkdir", "parent", dir, "name", "new")));
        Assert.Equal("exists", Reason(Req("mkdir", "parent", dir, "name", "new")));
        Assert.Null(Reason(Req("rename", "parent", dir, "from", "new", "to", "renamed")));
        Assert.True(Directory.Exists(Path.Combine(dir, "renamed")));
        File.WriteAllText(Path.Combine(dir, "a.txt"), "hi");
        Assert.True(FsMessages.TryParseList(Req("list", "path", dir), out var list));
        Assert.Equal(new[] { "renamed", "a.txt" }, list.Entries.Select(e => e.Name));
        Assert.True(list.Entries[0].Dir && list.Entries[1].Size == 2);

        Assert.Equal("invalid", Reason(Req("list", "path", dir + "/../" + Path.GetFileName(dir))));
        Assert.Equal("invalid", Reason(Req("mkdir", "parent", dir, "name", "..")));
        Assert.Equal("invalid", Reason(Req("rename", "parent", dir, "from", "a.txt", "to", "x/y")));
        Assert.Equal("invalid", Reason(Req("delete", "parent", dir, "name", "a.txt")));   // not an op
        Assert.Equal("not_found", Reason(Req("list", "path", dir + "/missing")));

        host.OnPull(Protocol.Parse(FsMessages.Pull(77, Path.Combine(dir, "a.txt"))));
        Assert.Equal(Path.Combine(dir, "a.txt"), pulled);
        host.OnPullCompleted(0x80000042u);
        host.OnPull(Protocol.Parse(FsMessages.Pull(78, Path.Combine(dir, "renamed"))));
        Assert.Equal("invalid", Reason(replies.Last()));
        host.Reset();
        Assert.Equal(new[] { "open:True", "pull:a.txt", "pulled", "open:False" }, events);
    }

    private static RelayConnection Unconnected() => new RelayConnection(new Uri("ws://127.0.0.1:1/agent"), null);

    [Fact]
    public void ReceivedFileLandsWithTheSentBytesAndACancelLeavesNoHalfFile()
    {
        var data = new byte[150000];
        new Random(7).NextBytes(data);
        string target = Path.Combine(dir, "in.bin");
        var done = new List<string?>();
        var rx = new FileReceiver(Unconnected(), FileSide.Agent, offer => offer.Name == "in.bin" ? target : Path.Combine(dir, "c.bin"));
        rx.Completed += (id, path, reason) => { lock (done) done.Add(reason); };
        rx.Start();
        rx.OnBegin(Protocol.Parse(Protocol.FileBegin(5, "in.bin", data.Length)));
        for (int off = 0; off < data.Length; off += FileChunk.MaxData)
            rx.OnChunk(FileChunk.Encode(5, data, off, Math.Min(FileChunk.MaxData, data.Length - off)));
        rx.OnEnd(5, Protocol.Parse(Protocol.FileEnd(5)));
        rx.OnBegin(Protocol.Parse(Protocol.FileBegin(6, "c.bin", 10)));
        rx.OnChunk(FileChunk.Encode(6, data, 0, 4));
        rx.OnEnd(6, Protocol.Parse(Protocol.FileEnd(6, false, "cancelled")));
        for (int i = 0; i < 200 && done.Count < 2; i++) System.Threading.Thread.Sleep(10);
        rx.RequestStop();
        Assert.True(rx.Join(2000));
        Assert.Equal(new[] { null, "cancelled" }, done);
        Assert.Equal(data, File.ReadAllBytes(target));
        Assert.Equal(new[] { target }, Directory.GetFiles(dir));
    }

    [Fact]
    public void SendEndsWithFailedThenCompletedWhenThePeerCancelsAndFreesTheSender()
    {
        string src = Path.Combine(dir, "out.txt");
        File.WriteAllText(src, "payload");
        var tx = new FileSender(Unconnected(), FileSide.Agent);
        var log = new List<string>();
        var ended = new System.Threading.ManualResetEventSlim();
        tx.Failed += (name, reason) => log.Add(name + ":" + reason);
        tx.Completed += (id, reason) => { log.Add("completed"); ended.Set(); };
        Assert.Equal("not_found", tx.Send(Path.Combine(dir, "missing.txt")));
        uint sid;
        Assert.Null(tx.Send(src, File.OpenRead(src), null, out sid));
        Assert.True(FileIds.Owns(FileSide.Agent, sid));
        tx.OnFileEnd(sid, Protocol.Parse(Protocol.FileEnd(sid, false, "cancelled")));
        Assert.True(ended.Wait(5000));
        Assert.Equal(new[] { "out.txt:cancelled", "completed" }, log);
        Assert.True(tx.Join(1000));
        Assert.Null(tx.Send(src));
        tx.RequestStop();
        Assert.True(tx.Join(2000));
    }
}
