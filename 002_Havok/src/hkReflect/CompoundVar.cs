using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using hkReflect;

namespace hkReflect
{
	/// <summary>
	///   <para>The CompoundVar class represents an instance of a particular type. It can be used to inspect the values of any member variable, including primitive types such as float and int up to more complex types such as a struct. What is special about the CompoundVar is that it also abstracts away base and implemented types, so if the object has a base class, accessing variables from the base class directly is handled by the CompoundVar. The same holds true for implemented class, in which the CompoundVar abstracts away the inner types and makes it look like it is part of the object type. If, for some reason, the user wants to access the base or inner type separately, the base and inner type can also be accessed and walked over. The base class is accessible through the BaseClass function, and the inner class is accessible through the HierarchyIt class, but by default, the user only needs to use the CompoundVar like any other member variable.</para>
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	internal struct CompoundVar
	{
		private long m_data;

		[SpecialName]
		public unsafe static void CopyFrom(CompoundVar* target, CompoundVar* source)
		{
			Module1.copyCompoundVar(target, source);
		}

		[SpecialName]
		public unsafe static void Destroy(CompoundVar* target)
		{
			Module1.destroyCompoundVar(target);
		}
	}

}
