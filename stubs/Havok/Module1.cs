// Stand-in for the native side of the visual-debugger library: the functions that the managed layer calls through Module1.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using hkReflect;

internal static unsafe class Module1
{
    /// <summary>Hue counter for default timer colours, in 256ths of a turn.</summary>
    internal static int nextHue;

    static hkVdbDefaultErrorFilter* defaultFilter;
    static readonly Dictionary<IntPtr, (HashSet<hkVdbError.Enum> types, HashSet<uint> ids)> disabled = new Dictionary<IntPtr, (HashSet<hkVdbError.Enum>, HashSet<uint>)>();
    static void* processMemoryContext;
    [ThreadStatic] static void* threadMemoryContext;

    static void* Alloc(ulong size)
    {
        var p = (byte*)Marshal.AllocHGlobal((IntPtr)(long)size);
        for (ulong i = 0; i < size; i++) p[i] = 0;
        return p;
    }

    static void Free(void* p)
    {
        if (p != null) Marshal.FreeHGlobal((IntPtr)p);
    }

    // Error filter: every type and id is enabled until switched off.
    internal static hkVdbDefaultErrorFilter* getDefaultErrorFilter()
    {
        if (defaultFilter == null) defaultFilter = (hkVdbDefaultErrorFilter*)Alloc((ulong)sizeof(hkVdbDefaultErrorFilter));
        return defaultFilter;
    }

    static (HashSet<hkVdbError.Enum> types, HashSet<uint> ids) Disabled(hkVdbDefaultErrorFilter* filter)
    {
        if (!disabled.TryGetValue((IntPtr)filter, out var sets))
            disabled[(IntPtr)filter] = sets = (new HashSet<hkVdbError.Enum>(), new HashSet<uint>());
        return sets;
    }

    internal static void setErrorEnabled(hkVdbDefaultErrorFilter* filter, hkVdbError.Enum type, bool enabled)
    {
        if (enabled) Disabled(filter).types.Remove(type);
        else Disabled(filter).types.Add(type);
    }

    internal static void setErrorEnabled(hkVdbDefaultErrorFilter* filter, uint id, bool enabled)
    {
        if (enabled) Disabled(filter).ids.Remove(id);
        else Disabled(filter).ids.Add(id);
    }

    internal static uint isErrorEnabled(hkVdbDefaultErrorFilter* filter, hkVdbError.Enum type) => Disabled(filter).types.Contains(type) ? 0u : 1u;
    internal static uint isErrorEnabled(hkVdbDefaultErrorFilter* filter, uint id) => Disabled(filter).ids.Contains(id) ? 0u : 1u;

    // Reference counting: the last removeReference frees the object.
    internal static void addReference(hkReferencedObject* obj) => obj->m_referenceCount++;

    internal static void removeReference(hkReferencedObject* obj)
    {
        if (obj != null && --obj->m_referenceCount == 0) Free(obj);
    }

    // Widgets: allocate, construct in place, free.
    internal static void* allocLocalLiveStatLineGraphWidget(ulong size) => Alloc(size);
    internal static void* allocLocalStatLineGraphWidget(ulong size) => Alloc(size);
    internal static void* allocStatLineGraphWidget(ulong size) => Alloc(size);
    internal static hkgVdbLocalLiveStatLineGraphWidget* constructLocalLiveStatLineGraphWidget(hkgVdbLocalLiveStatLineGraphWidget* memory) { memory->m_base = new hkgVdbWidget { m_kind = 3 }; return memory; }
    internal static hkgVdbLocalStatLineGraphWidget* constructLocalStatLineGraphWidget(hkgVdbLocalStatLineGraphWidget* memory) { memory->m_base = new hkgVdbWidget { m_kind = 2 }; return memory; }
    internal static hkgVdbStatLineGraphWidget* constructStatLineGraphWidget(hkgVdbStatLineGraphWidget* memory) { memory->m_base = new hkgVdbWidget { m_kind = 1 }; return memory; }
    internal static void freeLocalLiveStatLineGraphWidget(hkgVdbLocalLiveStatLineGraphWidget* memory, ulong size) => Free(memory);
    internal static void freeLocalStatLineGraphWidget(hkgVdbLocalStatLineGraphWidget* memory, ulong size) => Free(memory);
    internal static void freeStatLineGraphWidget(hkgVdbStatLineGraphWidget* memory, ulong size) => Free(memory);

    internal static void freeStreamBuffer(byte* buffer, int size) => Free(buffer);

    // Memory statistics entries: destroy frees the name, then the entry's memory is freed.
    internal static void destroyMemoryStatisticsEntry(hkMemorySystem.MemoryStatistics.Entry* entry, uint flags)
    {
        Free(entry->m_name);
        *entry = default;
    }

    internal static void freeMemoryStatisticsEntry(hkMemorySystem.MemoryStatistics.Entry* entry, int count) => Free(entry);

    // Timer trees.
    internal static void* getTreeRoot(hkVdbStatsDeprecatedTree* tree) => tree == null ? null : tree->m_root;

    internal static float sumNodeValues(hkMonitorStreamAnalyzer.Node* node)
    {
        float sum = 0;
        for (int i = 0; i < hkMonitorStreamAnalyzer.Node.NumValues; i++) sum += node->m_value[i];
        return sum;
    }

    internal static uint sumNodeCounts(hkMonitorStreamAnalyzer.Node* node)
    {
        uint sum = 0;
        for (int i = 0; i < hkMonitorStreamAnalyzer.Node.NumValues; i++) sum += node->m_count[i];
        return sum;
    }

    /// <summary>Packs hue, saturation, value and alpha (each 0 to 1) as 0xAARRGGBB.</summary>
    internal static uint packHsvaAsArgb(float hue, float saturation, float value, float alpha)
    {
        float h = (hue - (float)Math.Floor(hue)) * 6, c = value * saturation, x = c * (1 - Math.Abs(h % 2 - 1)), m = value - c;
        var (r, g, b) = h < 1 ? (c, x, 0f) : h < 2 ? (x, c, 0f) : h < 3 ? (0f, c, x) : h < 4 ? (0f, x, c) : h < 5 ? (x, 0f, c) : (c, 0f, x);
        uint Byte(float f) => (uint)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);
        return Byte(alpha) << 24 | Byte(r + m) << 16 | Byte(g + m) << 8 | Byte(b + m);
    }

    internal static System.Windows.Media.Color colorFromArgb(uint argb) =>
        System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);

    internal static ulong getTickCount() => (ulong)Stopwatch.GetTimestamp();
    internal static ulong getTicksPerSecond() => (ulong)Stopwatch.Frequency;

    /// <summary>The calling thread's memory context; a thread without one of its own gets the process's.</summary>
    internal static void* getMemoryContext()
    {
        if (threadMemoryContext != null) return threadMemoryContext;
        if (processMemoryContext == null) processMemoryContext = Alloc(16);
        return processMemoryContext;
    }

    internal static void setThreadMemoryContext(void* context) => threadMemoryContext = context;

    // Copy and Destroy pairs: copy the struct, or clear it.
    internal static void copyBufferHandle(NativeBufferHandle* target, NativeBufferHandle* source) => *target = *source;
    internal static void destroyBufferHandle(NativeBufferHandle* target) => *target = default;
    internal static void copyRefHandle(NativeRefHandle* target, NativeRefHandle* source) => *target = *source;
    internal static void destroyRefHandle(NativeRefHandle* target) => *target = default;
    internal static void copyTokenHandle(NativeTokenHandle* target, NativeTokenHandle* source) => *target = *source;
    internal static void destroyTokenHandle(NativeTokenHandle* target) => *target = default;
    internal static void copyIdHandle(NativeIdHandle* target, NativeIdHandle* source) => *target = *source;
    internal static void destroyIdHandle(NativeIdHandle* target) => *target = default;
    internal static void copyMonitorStreamFrameInfo(hkMonitorStreamFrameInfo* target, hkMonitorStreamFrameInfo* source) => *target = *source;
    internal static void destroyStringPtr(hkStringPtr* target) => *target = default;
    internal static void copyCompoundVar(CompoundVar* target, CompoundVar* source) => *target = *source;
    internal static void destroyCompoundVar(CompoundVar* target) => *target = default;
}
