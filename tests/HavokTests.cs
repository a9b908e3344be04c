/*
 * Exercises the managed visual-debugger wrappers running on the Module1 stub: error filters, the
 * clock, the disposed-object registry, forwarding wrappers, widget installation, reference
 * counting, disposal and handle copies. Native structs are made in zeroed unmanaged memory and
 * filled in by hand. The error filter is one shared default in the stub, so the error test
 * restores every switch it turns off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Havok.Vdb;
using Havok.Vdb.Convert.Stream.Reader;
using Xunit;
using HavokObject = Havok.Vdb.Object;

public unsafe class HavokTests
{
    /// <summary>
    /// Allocates unmanaged memory for one T and zeroes it, the start state the stub's structs
    /// expect.
    /// </summary>
    static T* New<T>() where T : unmanaged
    {
        var p = (T*)Marshal.AllocHGlobal(sizeof(T));
        *p = default;
        return p;
    }

    /// <summary>
    /// Builds a RecordVar holding the given address, type 7 and the type name as an ANSI string.
    /// The registry groups objects by this address.
    /// </summary>
    static hkReflect.RecordVar* Record(long addr, string typeName)
    {
        var r = New<hkReflect.RecordVar>();
        r->m_addr = (void*)addr;
        r->m_type = 7;
        r->m_typeName = (sbyte*)Marshal.StringToHGlobalAnsi(typeName);
        return r;
    }

    [Fact]
    public void ErrorTypesAndIdsSwitchOffAndOnSeparately()
    {
        // The filter disables nothing until told to, so type 5 and id 5 both start enabled.
        Assert.True(Error.IsTypeEnabled(5) && Error.IsEnabled(5));
        Error.SetTypeIsEnabled(5, false);
        Assert.False(Error.IsTypeEnabled(5));
        // Types and ids sit in separate sets, so switching off type 5 leaves id 5 enabled.
        Assert.True(Error.IsEnabled(5));
        Error.SetIsEnabled(900, false);
        Assert.False(Error.IsEnabled(900));
        Assert.True(Error.IsTypeEnabled(6));
        // Both switches are turned back on because the filter is shared by every caller.
        Error.SetTypeIsEnabled(5, true);
        Error.SetIsEnabled(900, true);
        Assert.True(Error.IsTypeEnabled(5) && Error.IsEnabled(900));
    }

    [Fact]
    public void ClockTicksAtItsRate()
    {
        ulong start = Clock.GetTickCount();
        var watch = Stopwatch.StartNew();
        System.Threading.Thread.Sleep(50);
        // The stub's ticks come from Stopwatch.GetTimestamp and Frequency. After a 50 ms sleep the
        // measured time must lie between 0.045 s and the wall time plus 1 ms.
        double seconds = (Clock.GetTickCount() - start) / (double)Clock.GetTicksPerSecond();
        Assert.InRange(seconds, 0.045, watch.Elapsed.TotalSeconds + 0.001);
    }

    [Fact]
    public void RegistryMarksOnePointersObjectsOrAllDisposed()
    {
        // a and b share the address 0x1000 while c has 0x2000. The object at address 0 does not
        // appear among the keys.
        var a = new NativeVdbReadOnlyObject(1, Record(0x1000, "hkpRigidBody"), ObjectFlags.None);
        var b = new NativeVdbReadOnlyObject(2, Record(0x1000, "hkpRigidBody"), ObjectFlags.None);
        var c = NativeVdbReadOnlyObject.Create(3, Record(0x2000, "hkpShape"), ObjectFlags.None);
        var registry = new DisposedObjectRegistry();
        foreach (var o in new[] { a, b, c }) registry.RegisterObject(o);
        registry.RegisterObject(new NativeVdbReadOnlyObject(4, Record(0, "none"), ObjectFlags.None));
        Assert.Equal(new long[] { 0x1000, 0x2000 }, registry.Keys);

        // Marking one address disposes every object registered under it, here a and b but not c.
        registry.MarkDisposed((void*)0x1000);
        Assert.True(a.Disposed && b.Disposed && !c.Disposed);
        // A disposed object reports an empty string, zero address and type, and the type name
        // [Unknown].
        Assert.Equal(("", 0L, 0L, "[Unknown]"), (a.ToString(), a.Ptr, a.Type, a.TypeName));
        Assert.Empty(a.Properties);
        Assert.Empty(a.RawProperties);
        Assert.Equal(("hkpShape", 0x2000L, 7L), (c.TypeName, c.Ptr, c.Type));

        // MarkAllDisposed disposes the remaining objects and empties the registry.
        registry.MarkAllDisposed();
        Assert.True(c.Disposed);
        Assert.Empty(registry);
    }

    class Tweakable : TweakableObject
    {
        public long Ptr => 0x3000;
        public long Type => 9;
        public string TypeName => "hkpWorld";
        public IReadOnlyDictionary<string, IProperty> Properties { get; } = new Dictionary<string, IProperty> { ["gravity"] = null };
        public IReadOnlyDictionary<string, IProperty> RawProperties { get; } = new Dictionary<string, IProperty>();
        public ulong Id => 42;
        public bool IsAlive => true;
        public override string ToString() => "world";
    }

    [Fact]
    public void WrappersForwardToTheWrappedObject()
    {
        var tweakable = new Tweakable();
        // The live wrapper forwards each member, and returns the wrapped object's own Properties
        // dictionary, not a copy.
        var live = new NativeVdbLiveObject(tweakable);
        Assert.Equal(("world", 0x3000L, 9L, "hkpWorld", 42UL, true), (live.ToString(), live.Ptr, live.Type, live.TypeName, live.Id, live.IsAlive));
        Assert.Same(tweakable.Properties, live.Properties);

        var record = Record(0x4000, "hkpBody");
        var readOnly = NativeVdbReadOnlyObject.Create(5, record, ObjectFlags.None);
        Assert.Equal((5UL, 0x4000L, "hkpBody"), (readOnly.Id, readOnly.Ptr, readOnly.ToString()));
        // Created with true, the object starts dormant. Resurrect with a new record returns true,
        // takes the new address and wakes it.
        var set = NativeReadOnlyObjectBase.Create(record, true);
        Assert.True(set.IsDormant);
        Assert.True(set.Resurrect(Record(0x5000, "hkpOther"), false));
        Assert.Equal((0x5000L, false), (((HavokObject)set).Ptr, set.IsDormant));
    }

    class Probe : StatLineGraphWidgetNotifier
    {
        public Probe(hkgVdbWidgetManager* manager) : base(new RenderSurface(), manager, "stat", 1) { }
        /// <summary>
        /// Exposes the protected widget pointer so the test can check that it stays the same.
        /// </summary>
        public hkgVdbWidget* Widget => m_widget;
    }

    [Fact]
    public void InstallingCreatesTheWidgetOnceAndUpdatesTheBackend()
    {
        var manager = New<hkgVdbWidgetManager>();
        var probe = new Probe(manager);
        var widgets = new List<RenderWidgetImpl>
        {
            probe,
            new LocalStatLineGraphWidgetNotifier(new RenderSurface(), manager, "local", 2),
            new LocalLiveStatLineGraphWidgetNotifier(new RenderSurface(), manager, "live", 3),
        };
        int notified = 0;
        foreach (var w in widgets)
        {
            w.PropertyChanged += (s, e) => notified++;
            w.Installed = true;
        }
        // Each of the three widgets, when installed, adds one to the manager's count and raises
        // PropertyChanged once.
        Assert.Equal((3, 3), (manager->m_numInstalled, notified));

        var widget = probe.Widget;
        probe.Installed = false;
        // Uninstalling clears the widget's flag and lowers the count to 2. Reinstalling reuses the
        // same widget pointer, and neither toggle raises PropertyChanged again.
        Assert.Equal((0, 2), (widget->m_installed, manager->m_numInstalled));
        probe.Installed = true;
        Assert.Equal((1, 3, 3), (widget->m_installed, manager->m_numInstalled, notified));
        Assert.True(widget == probe.Widget);
    }

    [Fact]
    public void WorkEstimateHoldsAReferenceOnItsReporter()
    {
        var reporter = New<hkVdbProgressReporter>();
        // The count starts at 1 for the test's own reference. The estimate adds one (giving 2),
        // and Dispose returns it to 1 once only, so the stub never reaches zero and frees the
        // reporter.
        reporter->m_base.m_referenceCount = 1;
        var estimate = new TotalWorkEstimateImpl(reporter, true);
        Assert.Equal(2, reporter->m_base.m_referenceCount);
        Assert.True(estimate.CanCancel);
        estimate.Dispose();
        Assert.Equal(1, reporter->m_base.m_referenceCount);
        estimate.Dispose();
        Assert.Equal(1, reporter->m_base.m_referenceCount);
    }

    class Stream : NativeStreamReader
    {
        public Stream(byte* data, int size) { m_data = data; m_size = size; }
        public bool Released => m_data == null;
    }

    class Memory : MemoryNode
    {
        public Memory(hkMemorySystem.MemoryStatistics.Entry* entry) { m_node = entry; }
        public bool Released => m_node == null;
    }

    [Fact]
    public void NativeResourcesAreReleasedOrCopied()
    {
        var entry = New<hkMemorySystem.MemoryStatistics.Entry>();
        entry->m_name = (sbyte*)Marshal.StringToHGlobalAnsi("heap");
        var node = new Memory(entry);
        // Dispose frees the entry and its name through the stub and clears the pointer. A second
        // Dispose and a null node do nothing.
        node.Dispose();
        Assert.True(node.Released);
        node.Dispose();
        new Memory(null).Dispose();
        var stream = new Stream((byte*)Marshal.AllocHGlobal(16), 16);
        stream.Dispose();
        Assert.True(stream.Released);

        // Handles are cast onto a long here. CopyFrom takes the target first and the source
        // second, and Destroy writes zero.
        long source = 0x1234, target = 0;
        NativeBufferHandle.CopyFrom((NativeBufferHandle*)&target, (NativeBufferHandle*)&source);
        Assert.Equal(0x1234, target);
        NativeBufferHandle.Destroy((NativeBufferHandle*)&target);
        Assert.Equal(0, target);
        NativeIdHandle.CopyFrom((NativeIdHandle*)&target, (NativeIdHandle*)&source);
        Assert.Equal(0x1234, target);

        // The frame info is copied into a five-long buffer; the checks read its first and fifth
        // entries, then Destroy zeroes the copy.
        var frames = stackalloc long[10];
        frames[0] = 1;
        frames[4] = 5;
        var copy = stackalloc long[5];
        hkMonitorStreamFrameInfo.CopyFrom((hkMonitorStreamFrameInfo*)copy, (hkMonitorStreamFrameInfo*)frames);
        Assert.Equal((1, 5), (copy[0], copy[4]));
        hkMonitorStreamFrameInfo.Destroy((hkMonitorStreamFrameInfo*)copy);
        Assert.Equal(0, copy[0]);
        var var = stackalloc long[3];
        var[2] = 3;
        hkReflect.CompoundVar.Destroy((hkReflect.CompoundVar*)var);
        Assert.Equal(0, var[2]);
    }
}
