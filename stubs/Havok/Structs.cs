// Stand-in for the native side of the visual-debugger library: the native structs that the managed layer points to.
internal struct hkVdbDefaultErrorFilter
{
    public long m_reserved;
}

internal static class hkVdbError
{
    public enum Enum { }
}

internal struct hkReferencedObject
{
    public int m_referenceCount;
}

internal struct hkVdbProgressReporter
{
    public hkReferencedObject m_base;
}

internal unsafe struct hkVdbStatsDeprecatedTree
{
    public hkReferencedObject m_base;
    public hkMonitorStreamAnalyzer.Node* m_root;
}

internal static class hkMonitorStreamAnalyzer
{
    /// <summary>A timer: its name, parent, first child and next sibling, and a value and count a thread.</summary>
    public unsafe struct Node
    {
        public const int NumValues = 4;
        public sbyte* m_name;
        public Node* m_parent, m_firstChild, m_nextSibling;
        public fixed float m_value[NumValues];
        public fixed uint m_count[NumValues];
    }
}

internal static class hkMemorySystem
{
    public static class MemoryStatistics
    {
        public unsafe struct Entry
        {
            public sbyte* m_name;
            public ulong m_allocated, m_inUse;
        }
    }
}

internal unsafe struct hkStringPtr
{
    public sbyte* m_string;
}

internal struct hkgVdbWidget
{
    public int m_kind;
    public int m_installed;
}

internal struct hkgVdbWidgetManager
{
    public int m_numInstalled;
}

internal struct hkgVdbStatLineGraphWidget { public hkgVdbWidget m_base; }
internal struct hkgVdbLocalStatLineGraphWidget { public hkgVdbWidget m_base; }
internal struct hkgVdbLocalLiveStatLineGraphWidget { public hkgVdbWidget m_base; }

namespace hkReflect
{
    /// <summary>A reflected native object: its address, and its type's id and name.</summary>
    internal unsafe struct RecordVar
    {
        public void* m_addr;
        public long m_type;
        public sbyte* m_typeName;
    }
}
