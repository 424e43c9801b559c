/*
 * Supplies the raw-memory routines that the module's managed and native code share. Wide-character
 * string records keep short text inline and longer text behind a heap pointer, and the file also
 * holds pointer-pair vectors with their iterators and GCHandle roots that keep managed callback
 * delegates reachable while native memory stores only an int. A long run of one-line converters
 * reinterprets int slots as enums, booleans, text pointers or structure pointers, and
 * ConvertColorSpace maps native colour-space values onto the wrapper's enumeration. The rest
 * covers module load and unload: Initialize counts the module in under a constrained region and
 * undoes that count on failure, and DomainUnload runs the exit callbacks once. A reference-counted
 * lock guards the exit lists, and _atexit_helper appends function pointers to a growable list
 * whose begin and end pointers are stored in encoded form.
 */
using System;
using System.Diagnostics;
using size_t = System.UInt32;
using _Bool = System.Boolean;
using ColorSpaceType = AppDataWrapperNS.WrapperJob.ColorSpaceType;
using std;
using b;
using nmspc_pompeius;
using System.Runtime;
using TALREVIA;
using nmspc_Miscellaneous;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;


internal unsafe partial class Module1
{
	/// <summary>
	/// FixedAddressValueType keeps this static at one address, so pointers to it stay valid.
	/// DomainUnload swaps it to 1 with Interlocked.Exchange so that only the first caller runs the
	/// unload body; ResetUnloadStarted puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadStartedFlag;

	[FixedAddressValueType]
	internal static b.Progress.State processUnloadState;

	[FixedAddressValueType]
	internal static bool invokingUninitializers;

	[FixedAddressValueType]
	internal static b.Progress.State dllMainLoadState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so a domain must be marked before its unload
	/// event has any effect.
	/// </summary>
	[FixedAddressValueType]
	internal static int markedForUnloadCount;

	[FixedAddressValueType]
	internal static b.Progress.State languageSupportLoadState;

	[FixedAddressValueType]
	internal static b.Progress.State domainUnloadState;

	/// <summary>
	/// Counts 4-byte slots, not bytes. _initatexit_app_domain sets it to 32 to match its 128-byte
	/// allocation, and _atexit_helper raises it whenever it grows the block.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Holds the list start only in the form EncodePointer returns, so every reader must pass it
	/// through DecodePointer before doing arithmetic or dereferencing it. An equal begin and end
	/// means the list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Holds a GCHandle as a raw pointer; GetLockHandle turns it back into a boxed GCHandle and
	/// returns null while it is null.
	/// </summary>
	[FixedAddressValueType]
	internal static void* lockHandle;

	/// <summary>
	/// Counts outstanding CreateLock calls. AddLockReference restarts it at 0 when it builds a new
	/// lock object, and ReleaseLockReference calls ahy when it falls to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// Reverses EncodePointer. _atexit_helper decodes the stored list bounds before it measures or
	/// writes through them.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* DecodePointer(void* Ptr);

	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	public static extern void* _encoded_null();

	/// <summary>
	/// Used to re-encode the list bounds after every change, so the stored fields never hold a
	/// plain address.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* EncodePointer(void* Ptr);

	/// <summary>
	/// Forwards both records to __ExceptionPtrCopy and returns self, so the call can be used the
	/// way an assignment operator returns its target.
	/// </summary>
	[SpecialName]
	internal static _Exception_ptr* CopyExceptionPtr(_Exception_ptr* self, _Exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)self, (void*)_Rhs);
		return self;
	}

	internal static ushort* wmemmove(ushort* _S1, ushort* _S2, uint _N)
	{
		// _N counts 16-bit characters, so shifting left by one gives bytes: 5 characters become 10
		// bytes. memmove copies correctly when the two ranges overlap.
		return (ushort*)memmove((void*)_S1, (void*)_S2, _N << 1);
	}

	internal static ushort* MoveChars(ushort* _First1, ushort* _First2, uint _Count)
	{
		// Same character-to-byte conversion as wmemmove: a _Count of 3 moves 6 bytes.
		return (ushort*)memmove((void*)_First1, (void*)_First2, _Count << 1);
	}

	internal static void AssignChar(ushort* _Left, ushort* _Right)
	{
		*_Left = *_Right;
	}

	/// <summary>
	/// A null parent leaves self unchanged. Otherwise the parent's first int is copied into self's
	/// first int.
	/// </summary>
	internal static void Adopt(_Iterator_base12* self, _Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(int*)self = *(int*)_Parent;
		}
	}

	/// <summary>
	/// Copies nothing, because the record carries no state this code reads.
	/// </summary>
	[SpecialName]
	internal static av* CopyTag(av* self, av* source)
	{
		return self;
	}

	/// <summary>
	/// Views the record through its std.exception base and hands it to aip; the same path serves
	/// the system_error and ios_base.failure overloads below.
	/// </summary>
	internal static void DestroyException(runtime_error* self)
	{
		aip((std.exception*)self);
	}

	[SpecialName]
	internal static locale* CopyLocale(locale* self, locale* _Right)
	{
		// The facet pointer sits in the locale's first word. It is stored into self first and then
		// passed to aik, so self already refers to it when aik runs.
		int facet = *(int*)_Right;
		*(int*)self = facet;
		aik((locale.facet*)facet);
		return self;
	}

	internal static void DestroyException(system_error* self)
	{
		aip((std.exception*)self);
	}

	internal static void DestroyException(ios_base.failure* self)
	{
		aip((std.exception*)self);
	}

	/// <summary>
	/// Puts self into the empty inline state before ul runs: the word at offset 20 is 7, the length
	/// at offset 16 is 0, and the first character is 0. ul then receives position 0 and a count of
	/// uint.MaxValue together with _Right.
	/// </summary>
	[SpecialName]
	internal static bd* ConstructString(bd* self, bd* _Right)
	{
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
		ul(self, _Right, (size_t)0u, unchecked((size_t)(-1)));
		return self;
	}

	internal static void DestroyString(bd* self)
	{
		// When the word at offset 20 is 8 or more, the first word is a heap buffer address rather
		// than inline characters, so only then is it deleted.
		if (8 <= *(int*)((int)self + 20))
		{
			delete((void*)(*(int*)self));
		}
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
	}

	internal static bu* CreateStartRenderRoot(bu* self, AppDataWrapperNS.StartRenderDelegate handler)
	{
		// GCHandle.Alloc with the default type keeps the delegate reachable by the collector for
		// as long as the handle lives. The handle is truncated to an int in the record's first
		// word, which assumes 32-bit addresses.
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the stored int and frees it, then zeroes the slot. Call it once
	/// for each CreateStartRenderRoot on the same record; after that the delegate may be collected.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeStartRenderRoot(bu* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern as CreateStartRenderRoot, for a StartPrintDelegate; release it with
	/// FreeStartPrintRoot.
	/// </summary>
	internal static bv* CreateStartPrintRoot(bv* self, AppDataWrapperNS.StartPrintDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeStartPrintRoot(bv* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern, for an EndRenderDelegate; release it with FreeEndRenderRoot.
	/// </summary>
	internal static bw* CreateEndRenderRoot(bw* self, AppDataWrapperNS.EndRenderDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeEndRenderRoot(bw* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern, for an EndPrintDelegate; release it with FreeEndPrintRoot.
	/// </summary>
	internal static bx* CreateEndPrintRoot(bx* self, AppDataWrapperNS.EndPrintDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeEndPrintRoot(bx* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern, for an OnProgressDelegate; release it with FreeProgressRoot.
	/// </summary>
	internal static bz* CreateProgressRoot(bz* self, AppDataWrapperNS.OnProgressDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeProgressRoot(bz* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern, for a JobErrorDelegate; release it with FreeJobErrorRoot.
	/// </summary>
	internal static ca* CreateJobErrorRoot(ca* self, AppDataWrapperNS.JobErrorDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeJobErrorRoot(ca* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Same handle pattern, for a QueueDepletedDelegate; release it with FreeQueueDepletedRoot.
	/// </summary>
	internal static cb* CreateQueueDepletedRoot(cb* self, AppDataWrapperNS.QueueDepletedDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeQueueDepletedRoot(cb* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	[SpecialName]
	internal static cc* CopyTraits(cc* self, cc* source)
	{
		return self;
	}

	/// <summary>
	/// The character count sits at offset 16 and excludes the terminating zero.
	/// </summary>
	internal static uint StringLength(bd* self)
	{
		return (uint)(*(int*)((int)self + 16));
	}

	internal static ck* ConstructStringValue(ck* self, ce* _Al)
	{
		return self;
	}

	internal static void DestroyStringValue(ck* self)
	{
	}

	[SpecialName]
	internal static ce* CopyAllocator(ce* self, ce* source)
	{
		return self;
	}

	/// <summary>
	/// Writes the new length, then puts a zero character at index _Newsize in whichever buffer is
	/// active. For example, a _Newsize of 3 zeroes the bytes at offsets 6 and 7 of the buffer. The
	/// caller must make sure the buffer already holds at least _Newsize + 1 characters.
	/// </summary>
	internal static void SetStringLength(bd* self, uint _Newsize)
	{
		*(int*)((int)self + 16) = (int)_Newsize;
		ushort* buffer;
		// The threshold of 8 here matches DestroyString and IsInside: below it, the characters
		// live inline starting at self.
		if (8 <= *(int*)((int)self + 20))
		{
			buffer = (ushort*)(*(int*)self);
		}
		else
		{
			buffer = (ushort*)self;
		}
		*(short*)((int)(_Newsize * 2u) + (int)buffer) = 0;
	}

	internal static void Deallocate(ce* self, ushort* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	internal static uint MaxSize(bd* self)
	{
		// Fixed limit for the string record, one below the allocator limit that MaxSize(ce*)
		// reports.
		return 2147483646u;
	}

	internal static ushort* Allocate(ce* self, uint _Count)
	{
		// The typed null argument only selects which vc overload the call binds to.
		return vc(_Count, (ushort*)null);
	}

	internal static uint MaxSize(ce* self)
	{
		return 2147483647u;
	}

	/// <summary>
	/// Zeroes the two doubles at offsets 0 and 8.
	/// </summary>
	internal static CPageSize* InitPageSize(CPageSize* self)
	{
		*(double*)self = 0d;
		*(double*)((int)self + 8) = 0d;
		return self;
	}

	/// <summary>
	/// Stores the four text pointers as ints without copying the text, so the caller must keep
	/// those strings alive for as long as the helper is used. The argument order differs from the
	/// layout: portrait, the last argument, lands at offset 16, ahead of the three ints at 20, 24
	/// and 28.
	/// </summary>
	internal static PaperOptionsHelper* InitPaperOptionsHelper(PaperOptionsHelper* self, ushort* source, ushort* paperType, ushort* paperRasterLib, ushort* size, int selPaperType, int paperSize, uint paperId, [MarshalAs(UnmanagedType.U1)] bool portrait)
	{
		*(int*)self = (int)source;
		*(int*)((int)self + 4) = (int)paperType;
		*(int*)((int)self + 8) = (int)paperRasterLib;
		*(int*)((int)self + 12) = (int)size;
		*(bool*)((int)self + 16) = portrait;
		*(int*)((int)self + 20) = selPaperType;
		*(int*)((int)self + 24) = paperSize;
		*(int*)((int)self + 28) = (int)paperId;
		return self;
	}

	/// <summary>
	/// Zeroes the four doubles at offsets 24, 16, 8 and 0.
	/// </summary>
	internal static TALREVIA.CropBox* InitCropBox(TALREVIA.CropBox* self)
	{
		*(double*)((int)self + 24) = 0d;
		*(double*)((int)self + 16) = 0d;
		*(double*)((int)self + 8) = 0d;
		*(double*)self = 0d;
		return self;
	}

	internal static int ToInt(int value)
	{
		return value;
	}

	/// <summary>
	/// Reinterprets the int as a character pointer, so 0 gives null. Like the other ToText and
	/// ToPageSize converters, it assumes a 32-bit address space.
	/// </summary>
	internal static ushort* ToText(int value)
	{
		return (ushort*)value;
	}

	/// <summary>
	/// Runs vi on the object, then frees its memory only when bit 0 of flags is set: flags 1 frees
	/// it, flags 0 does not. When the memory is freed, the returned pointer must not be
	/// dereferenced.
	/// </summary>
	internal static void* DeletePaperOptions(CPaperOptions* self, uint flags)
	{
		vi(self);
		if ((flags & 1) != 0)
		{
			delete(self);
		}
		return self;
	}

	/// <summary>
	/// Same flag rule as DeletePaperOptions, with vl as the teardown step.
	/// </summary>
	internal static void* DeleteRenderCallbacks(AppDataWrapperNS.MyRenderCallbacks* self, uint flags)
	{
		vl(self);
		if ((flags & 1) != 0)
		{
			delete(self);
		}
		return self;
	}

	/// <summary>
	/// Same handle pattern as CreateStartRenderRoot, for the discoverer progress delegate.
	/// DeleteDiscovererCallbacks and DestroyDiscovererCallbacks release it at offset 4 of their
	/// record.
	/// </summary>
	internal static et* CreateDiscovererProgressRoot(et* self, AppDataWrapperNS.OnDiscovererProgressDelegate handler)
	{
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)handler);
		*(int*)self = (int)handle;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeDiscovererProgressRoot(et* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle root = (GCHandle)handle;
		root.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Any nonzero int gives true: 2 and -1 both map to true, and only 0 maps to false. ToBool2
	/// through ToBool15 behave the same way.
	/// </summary>
	internal static _Bool ToBool1(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool2(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool3(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool4(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool5(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool6(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool7(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static ushort* ToText1(int value)
	{
		return (ushort*)value;
	}

	internal static ushort* ToText2(int value)
	{
		return (ushort*)value;
	}

	internal static int ToInt1(int value)
	{
		return value;
	}

	/// <summary>
	/// Converts an int to float, which rounds above 2^24: 16777217 becomes 16777216. ToFloat2
	/// behaves the same way.
	/// </summary>
	internal static float ToFloat1(int value)
	{
		return value;
	}

	internal static float ToFloat2(int value)
	{
		return value;
	}

	internal static int ToInt2(int value)
	{
		return value;
	}

	internal static int ToInt3(int value)
	{
		return value;
	}

	internal static _Bool ToBool8(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static ushort* ToText3(int value)
	{
		return (ushort*)value;
	}

	internal static _Bool ToBool9(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool10(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool11(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool12(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool13(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	/// <summary>
	/// A plain cast with no range check, so an int that is not a defined member passes through as
	/// an unnamed enum value. The other enum converters below behave the same way.
	/// </summary>
	internal static tRedMediaSource ToMediaSource(int value)
	{
		return (tRedMediaSource)value;
	}

	internal static tRedMarginLayout ToMarginLayout(int value)
	{
		return (tRedMarginLayout)value;
	}

	internal static tRedOrientation ToOrientation(int value)
	{
		return (tRedOrientation)value;
	}

	internal static tRedPaletteSource ToPaletteSource(int value)
	{
		return (tRedPaletteSource)value;
	}

	internal static tRedColorSpaceType ToColorSpace1(int value)
	{
		return (tRedColorSpaceType)value;
	}

	internal static tRedColorSpaceType ToColorSpace2(int value)
	{
		return (tRedColorSpaceType)value;
	}

	internal static tRedRenderMode ToRenderMode(int value)
	{
		return (tRedRenderMode)value;
	}

	internal static tRedMarginSetting ToMarginSetting(int value)
	{
		return (tRedMarginSetting)value;
	}

	internal static tRedPrintQuality ToPrintQuality(int value)
	{
		return (tRedPrintQuality)value;
	}

	/// <summary>
	/// Reinterprets the int as a structure address. Nothing is read here, so an invalid value only
	/// fails when someone dereferences it later.
	/// </summary>
	internal static CJobBasicColorSliders* ToBasicColorSliders(int value)
	{
		return (CJobBasicColorSliders*)value;
	}

	internal static CJobSpecificColorSliders* ToSpecificColorSliders(int value)
	{
		return (CJobSpecificColorSliders*)value;
	}

	internal static tRedOutputBinType ToOutputBin1(int value)
	{
		return (tRedOutputBinType)value;
	}

	internal static tRedOutputBinType ToOutputBin2(int value)
	{
		return (tRedOutputBinType)value;
	}

	/// <summary>
	/// Reinterprets the bits, so -1 becomes 4294967295.
	/// </summary>
	internal static uint ToUInt1(int value)
	{
		return (uint)value;
	}

	internal static uint ToUInt2(int value)
	{
		return (uint)value;
	}

	internal static tRedRenderingIntent ToRenderingIntent(int value)
	{
		return (tRedRenderingIntent)value;
	}

	internal static CPageSize* ToPageSize1(int value)
	{
		return (CPageSize*)value;
	}

	internal static ColorSpaceType ConvertColorSpace(tRedColorSpaceType unmanagedColorSpace)
	{
		// eSpecialCase is tested before the switch, so it maps to COLOR_TYPE_RESTRICTED_NATIVE
		// regardless of the arms below.
		if (unmanagedColorSpace == tRedColorSpaceType.eSpecialCase)
		{
			return ColorSpaceType.COLOR_TYPE_RESTRICTED_NATIVE;
		}
		// Most arms pair names one to one, but eSWOP maps to COLOR_TYPE_CUSTOM_1 and
		// eEuroScale_Coated maps to COLOR_TYPE_EUROPEISO_COATEDFOGRA27. Any value without an arm,
		// including values outside the enum, falls to COLOR_TYPE_UNDEFINED.
		return unmanagedColorSpace switch
		{
			tRedColorSpaceType.eSRGB => ColorSpaceType.COLOR_TYPE_SRGB, 
			tRedColorSpaceType.eAppleRGB => ColorSpaceType.COLOR_TYPE_APPLE_RGB, 
			tRedColorSpaceType.eAdobeRGB => ColorSpaceType.COLOR_TYPE_ADOBE_RGB, 
			tRedColorSpaceType.eColorMatchRGB => ColorSpaceType.COLOR_TYPE_COLORMATCH_RGB, 
			tRedColorSpaceType.eSWOP => ColorSpaceType.COLOR_TYPE_CUSTOM_1, 
			tRedColorSpaceType.eSWOP_Coated => ColorSpaceType.COLOR_TYPE_SWOP_COATED, 
			tRedColorSpaceType.eToyo_Coated => ColorSpaceType.COLOR_TYPE_TOYO_COATED, 
			tRedColorSpaceType.eEuro_Coated => ColorSpaceType.COLOR_TYPE_EURO_COATED, 
			tRedColorSpaceType.eDIC_Coated => ColorSpaceType.COLOR_TYPE_DIC_COATED, 
			tRedColorSpaceType.eJMPA => ColorSpaceType.COLOR_TYPE_JMPA, 
			tRedColorSpaceType.eCMYK_Plus => ColorSpaceType.COLOR_TYPE_CMYK_PLUS, 
			tRedColorSpaceType.eUSWeb_Uncoated => ColorSpaceType.COLOR_TYPE_USWEB_UNCOATED, 
			tRedColorSpaceType.eUSSheetFed_Coated => ColorSpaceType.COLOR_TYPE_USSHEETFED_COATED, 
			tRedColorSpaceType.eUSSheetFed_Uncoated => ColorSpaceType.COLOR_TYPE_USSHEETFED_UNCOATED, 
			tRedColorSpaceType.eEuroScale_Uncoated => ColorSpaceType.COLOR_TYPE_EUROSCALE_UNCOATED, 
			tRedColorSpaceType.ePhotoshop4 => ColorSpaceType.COLOR_TYPE_PHOTOSHOP4, 
			tRedColorSpaceType.ePhotoshop5 => ColorSpaceType.COLOR_TYPE_PHOTOSHOP5, 
			tRedColorSpaceType.eJapan_Web_Coated => ColorSpaceType.COLOR_TYPE_JAPANWEB_COATED, 
			tRedColorSpaceType.eJapan_Color_2001_Coated => ColorSpaceType.COLOR_TYPE_JAPAN2001_COATED, 
			tRedColorSpaceType.eJapan_Color_2001_Uncoated => ColorSpaceType.COLOR_TYPE_JAPAN2001_UNCOATED, 
			tRedColorSpaceType.eGray_30 => ColorSpaceType.COLOR_TYPE_GRAY30, 
			tRedColorSpaceType.eGray_22 => ColorSpaceType.COLOR_TYPE_GRAY22, 
			tRedColorSpaceType.eGray_18 => ColorSpaceType.COLOR_TYPE_GRAY18, 
			tRedColorSpaceType.eHexaChrome => ColorSpaceType.COLOR_TYPE_HEXACHROME, 
			tRedColorSpaceType.eICC_sRGB => ColorSpaceType.COLOR_TYPE_SRGB_ICC, 
			tRedColorSpaceType.eICC_AdobeRGB1998 => ColorSpaceType.COLOR_TYPE_ADOBE_RGB_ICC, 
			tRedColorSpaceType.eEuroScale_Coated => ColorSpaceType.COLOR_TYPE_EUROPEISO_COATEDFOGRA27, 
			tRedColorSpaceType.EJapan_Color_Newspaper => ColorSpaceType.COLOR_TYPE_JAPANCOLOR2002_NEWSPAPER, 
			tRedColorSpaceType.eDJ_1055_Coated => ColorSpaceType.COLOR_TYPE_DJ1055_COATED, 
			tRedColorSpaceType.eDJ_1055_Glossy => ColorSpaceType.COLOR_TYPE_DJ1055_GLOSSY, 
			tRedColorSpaceType.eDJ_5000_Coated => ColorSpaceType.COLOR_TYPE_DJ5000_COATED, 
			tRedColorSpaceType.eDJ_5000_Glossy => ColorSpaceType.COLOR_TYPE_DJ5000_GLOSSY, 
			tRedColorSpaceType.eDJ_5500_Coated => ColorSpaceType.COLOR_TYPE_DJ5500_COATED, 
			tRedColorSpaceType.eDJ_5500_Glossy => ColorSpaceType.COLOR_TYPE_DJ5500_GLOSSY, 
			tRedColorSpaceType.eDJ_5500_PhotoGlossy => ColorSpaceType.COLOR_TYPE_DJ5500_PHOTOGLOSSY, 
			tRedColorSpaceType.ePantone_Coated => ColorSpaceType.COLOR_TYPE_PANTONE_COATED, 
			tRedColorSpaceType.eDefaultPalette => ColorSpaceType.COLOR_TYPE_DEFAULT, 
			tRedColorSpaceType.eDJ_1055_RGB => ColorSpaceType.COLOR_TYPE_DJ1055_RGB, 
			tRedColorSpaceType.eDJ_1055_EMU_RGB => ColorSpaceType.COLOR_TYPE_DJ1055_EMU_RGB, 
			tRedColorSpaceType.eDJ_800_RGB => ColorSpaceType.COLOR_TYPE_DJ800_RGB, 
			tRedColorSpaceType.eDJ_800 => ColorSpaceType.COLOR_TYPE_DJ800, 
			tRedColorSpaceType.eDJ_1055 => ColorSpaceType.COLOR_TYPE_DJ1055, 
			tRedColorSpaceType.eDJ_4500 => ColorSpaceType.COLOR_TYPE_DJ4500, 
			tRedColorSpaceType.eDJ_5500 => ColorSpaceType.COLOR_TYPE_DJ5500, 
			tRedColorSpaceType.eDJ_5500UV => ColorSpaceType.COLOR_TYPE_DJ5500UV, 
			_ => ColorSpaceType.COLOR_TYPE_UNDEFINED, 
		};
	}

	internal static CPageSize* ToPageSize2(int value)
	{
		return (CPageSize*)value;
	}

	internal static uint ToUInt3(int value)
	{
		return (uint)value;
	}

	internal static uint ToUInt4(int value)
	{
		return (uint)value;
	}

	internal static _Bool ToBool14(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static _Bool ToBool15(int value)
	{
		return (byte)((value == 0) ? 0 : 1) != 0;
	}

	internal static ushort* ToText4(int value)
	{
		return (ushort*)value;
	}

	internal static ushort* ToText5(int value)
	{
		return (ushort*)value;
	}

	internal static CPageMargins* ToPageMargins(int value)
	{
		return (CPageMargins*)value;
	}

	/// <summary>
	/// This iterator base keeps no parent link, so adopting does nothing.
	/// </summary>
	internal static void Adopt(_Iterator_base0* self, void* source)
	{
	}

	/// <summary>
	/// The container's first word is its begin address and the word at offset 4 is its end address.
	/// Begin and End copy those addresses into the iterator's single word.
	/// </summary>
	internal static gq* Begin(gp* self, gq* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static gq* End(gp* self, gq* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	/// <summary>
	/// The iterator's word is the element's address, so dereferencing just returns it as a typed
	/// pointer.
	/// </summary>
	internal static IPaperSource** Dereference(gq* self)
	{
		return (IPaperSource**)(*(int*)self);
	}

	/// <summary>
	/// Moves ahead by 4 bytes, which is one 32-bit pointer slot.
	/// </summary>
	internal static gq* Increment(gq* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	/// <summary>
	/// Two iterators differ exactly when their stored addresses differ; IteratorsEqual is its
	/// negation.
	/// </summary>
	internal static _Bool IteratorsDiffer(gq* self, gq* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) == 0;
	}

	internal static gs* Begin(gr* self, gs* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static gs* End(gr* self, gs* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	internal static ICustomSize** Dereference(gs* self)
	{
		return (ICustomSize**)(*(int*)self);
	}

	internal static gs* Increment(gs* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal static _Bool IteratorsDiffer(gs* self, gs* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) == 0;
	}

	internal static gu* Begin(gt* self, gu* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static gu* End(gt* self, gu* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	internal static int* Dereference(gu* self)
	{
		return (int*)(*(int*)self);
	}

	internal static gu* Increment(gu* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal static _Bool IteratorsDiffer(gu* self, gu* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) == 0;
	}

	/// <summary>
	/// The vector argument is ignored because these iterators only carry the element address.
	/// </summary>
	internal static gq* ConstructIterator(gq* self, IPaperSource** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static _Bool IteratorsEqual(gq* self, gq* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
	}

	internal static gs* ConstructIterator(gs* self, ICustomSize** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static _Bool IteratorsEqual(gs* self, gs* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
	}

	internal static gu* ConstructIterator(gu* self, int* _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static _Bool IteratorsEqual(gu* self, gu* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Iterators hold only their address, so this copy step has nothing extra to do.
	/// </summary>
	internal static void CopyIterator(gq* self, gq* source)
	{
	}

	internal static void CopyIterator(gs* self, gs* source)
	{
	}

	internal static void CopyIterator(gu* self, gu* source)
	{
	}

	internal static void InitBoolStruct(_Bool_struct* self)
	{
	}

	/// <summary>
	/// Placement form: the size is ignored and _Where comes back unchanged, so nothing is
	/// allocated.
	/// </summary>
	internal static void* @new(size_t __unnamed000, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Matching placement delete. It does nothing, so the failure branches in the construct helpers
	/// below release no memory.
	/// </summary>
	internal static void delete(void* pointer, void* place)
	{
	}

	/// <summary>
	/// Walks 2-byte characters until it finds a zero and halves the byte distance. For "ab", the
	/// pointer moves 4 bytes, giving 2; an empty string returns 0 without looping.
	/// </summary>
	internal static size_t CharLength(ushort* _First)
	{
		ushort* ptr = _First;
		if (*(short*)_First != 0)
		{
			do
			{
				ptr = (ushort*)((int)ptr + 2);
			}
			while (*(short*)ptr != 0);
		}
		return (size_t)((int)((int)ptr - (int)_First) >> 1);
	}

	internal static _Bool CharsEqual(ushort* _Left, ushort* _Right)
	{
		return (byte)((*_Left == *_Right) ? 1 : 0) != 0;
	}

	/// <summary>
	/// Returns 65535, the value PutBackChar and PeekChar use for end of input, which is also why
	/// 65535 cannot be treated as an ordinary character there.
	/// </summary>
	internal static ushort EofChar()
	{
		return unchecked((ushort)(-1));
	}

	internal static void DestroyStreamBase(hg* self)
	{
		// The object at offset 96 is passed to acb first and then to ajd.
		hg* streamBase = (hg*)((int)self + 96);
		acb(streamBase);
		ajd((bp*)streamBase);
	}

	/// <summary>
	/// Frees the buffer at the first word only when that word is nonzero, after passing the
	/// container to aix. It then zeroes all three words so that Count reads 0 and a repeated call
	/// frees nothing. DestroyVector does the same.
	/// </summary>
	internal static void Tidy(gr* self)
	{
		if (*(int*)self != 0)
		{
			aix((_Container_base0*)self);
			delete((void*)(*(int*)self));
		}
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
	}

	internal static hh* Begin(gr* self, hh* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static hh* End(gr* self, hh* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	internal static void Tidy(gt* self)
	{
		if (*(int*)self != 0)
		{
			aix((_Container_base0*)self);
			delete((void*)(*(int*)self));
		}
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
	}

	internal static gz* Begin(gt* self, gz* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static gz* End(gt* self, gz* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	internal static nmspc_pompeius.IPrinterInquirer* GetInquirer(nmspc_Miscellaneous.hi* self)
	{
		return (nmspc_pompeius.IPrinterInquirer*)(*(int*)self);
	}

	internal static nmspc_pompeius.IPrinterInquirer* DereferenceInquirer(nmspc_Miscellaneous.hi* self)
	{
		return (nmspc_pompeius.IPrinterInquirer*)(*(int*)self);
	}

	/// <summary>
	/// Put-back is tried only when ajl returns a non-null pointer that lies above the one ajk
	/// returns.
	/// </summary>
	internal static ushort PutBackChar(hj* self, ushort _Meta)
	{
		if (ajl((bh*)self) != null && (uint)ajl((bh*)self) > (uint)ajk((bh*)self))
		{
			bool canPutBack = true;
			// For 65535 the match test is skipped. For any other value, a character that differs
			// from the one just before the position is refused when bit 2 of the flags at offset
			// 64 is set.
			if ((byte)((65535 == _Meta) ? 1 : 0) == 0)
			{
				ushort* previous = (ushort*)((int)ajl((bh*)self) - 2);
				if ((byte)((_Meta == *previous) ? 1 : 0) == 0 && (*(int*)((int)self + 64) & 2) != 0)
				{
					canPutBack = false;
				}
			}
			if (canPutBack)
			{
				// Steps the position back by one before writing, so _Meta lands where the previous
				// character was. An end-of-input value moves back without writing.
				ajp((bh*)self, -1);
				if ((byte)((65535 == _Meta) ? 1 : 0) == 0)
				{
					*ajl((bh*)self) = _Meta;
				}
				// Success returns _Meta, except that end of input returns 0, so success is never
				// confused with the 65535 refusal. For example, putting back 'x' after 'y' with
				// flag bit 2 set returns 65535.
				ushort num;
				if (_Meta != ushort.MaxValue)
				{
					num = _Meta;
				}
				else
				{
					num = 0;
				}
				return num;
			}
		}
		return ushort.MaxValue;
	}

	/// <summary>
	/// Returns the character at the current position when one is ready. Otherwise it may widen the
	/// readable range before giving up with 65535.
	/// </summary>
	internal static ushort PeekChar(hj* self)
	{
		if (ajl((bh*)self) == null)
		{
			return ushort.MaxValue;
		}
		if ((uint)ajl((bh*)self) < (uint)ajo((bh*)self))
		{
			return *ajl((bh*)self);
		}
		// The range is widened only when bit 4 of the flags at offset 64 is clear and ajn returns
		// a non-null pointer that, alone or together with the word at offset 60, lies past the
		// current position.
		if ((*(int*)((int)self + 64) & 4) == 0 && ajn((bh*)self) != null)
		{
			if ((uint)ajn((bh*)self) > (uint)ajl((bh*)self) || (uint)(*(int*)((int)self + 60)) > (uint)ajl((bh*)self))
			{
				// The word at offset 60 is kept at no less than ajn's value and then used as the
				// new end passed to ajq, together with the current start and position.
				if ((uint)(*(int*)((int)self + 60)) < (uint)ajn((bh*)self))
				{
					*(int*)((int)self + 60) = (int)ajn((bh*)self);
				}
				ajq((bh*)self, ajk((bh*)self), ajl((bh*)self), (ushort*)(*(int*)((int)self + 60)));
				return *ajl((bh*)self);
			}
		}
		return ushort.MaxValue;
	}

	internal static bd* ConstructString(bd* self)
	{
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
		return self;
	}

	/// <summary>
	/// Moving a record onto itself changes nothing. Otherwise self's heap buffer is released first
	/// and self is reset to the empty inline state before it takes _Right's contents.
	/// </summary>
	internal static bd* MoveAssignString(bd* self, bd* _Right)
	{
		if ((int)self != (int)_Right)
		{
			if (8 <= *(int*)((int)self + 20))
			{
				delete((void*)(*(int*)self));
			}
			*(int*)((int)self + 20) = 7;
			*(int*)((int)self + 16) = 0;
			*(short*)self = 0;
			// An inline source is copied by value: length × 2 + 2 bytes, so the terminator comes
			// along; a length of 3 copies 8 bytes. A heap source hands over its pointer, and its
			// first word is zeroed so that the buffer has only one owner.
			if (*(int*)((int)_Right + 20) < 8)
			{
				memmove((void*)self, (void*)_Right, (uint)(*(int*)((int)_Right + 16) * 2 + 2));
			}
			else
			{
				*(int*)self = *(int*)_Right;
				*(int*)_Right = 0;
			}
			*(int*)((int)self + 16) = *(int*)((int)_Right + 16);
			*(int*)((int)self + 20) = *(int*)((int)_Right + 20);
			*(int*)((int)_Right + 20) = 7;
			*(int*)((int)_Right + 16) = 0;
			*(short*)_Right = 0;
		}
		return self;
	}

	internal static ce* ConstructAllocator(ce* self)
	{
		return self;
	}

	internal static size_t Count(gr* self)
	{
		// The byte distance between end and begin, divided by 4: addresses 12 bytes apart give 3.
		return (uint)(*(int*)((int)self + 4) - *(int*)self) >> 2;
	}

	internal static void DestroyVector(gr* self)
	{
		if (*(int*)self != 0)
		{
			aix((_Container_base0*)self);
			delete((void*)(*(int*)self));
		}
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
	}

	/// <summary>
	/// All three words start at 0, the same state Tidy leaves behind, so Count reads 0.
	/// </summary>
	internal static ho* ConstructVectorValue(ho* self, hk* _Al)
	{
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
		return self;
	}

	internal static void DestroyVectorValue(ho* self)
	{
	}

	[SpecialName]
	internal static hk* CopyAllocator(hk* self, hk* source)
	{
		return self;
	}

	internal static hh* ConstructIterator(hh* self, ICustomSize** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static size_t Count(gt* self)
	{
		return (uint)(*(int*)((int)self + 4) - *(int*)self) >> 2;
	}

	internal static void DestroyVector(gt* self)
	{
		if (*(int*)self != 0)
		{
			aix((_Container_base0*)self);
			delete((void*)(*(int*)self));
		}
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
	}

	internal static hp* ConstructVectorValue(hp* self, hm* _Al)
	{
		*(int*)self = 0;
		*(int*)((int)self + 4) = 0;
		*(int*)((int)self + 8) = 0;
		return self;
	}

	internal static void DestroyVectorValue(hp* self)
	{
	}

	[SpecialName]
	internal static hm* CopyAllocator(hm* self, hm* source)
	{
		return self;
	}

	internal static gz* ConstructIterator(gz* self, int* _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static void TidyStreamBuffer(hj* self)
	{
		// Bit 1 of the flags at offset 64 marks a buffer this record allocated. Only then is the
		// pointer returned by ajk deleted.
		if ((*(int*)((int)self + 64) & 1) != 0)
		{
			if (ajn((bh*)self) != null)
			{
				ajr((bh*)self);
			}
			else
			{
				ajo((bh*)self);
			}
			ajk((bh*)self);
			delete((void*)ajk((bh*)self));
		}
		// Clears the pointers through ajq and ajt, zeroes offset 60 and drops the ownership bit,
		// so a second call frees nothing.
		ajq((bh*)self, null, null, null);
		ajt((bh*)self, null, null);
		*(int*)((int)self + 60) = 0;
		*(int*)((int)self + 64) &= ~1;
	}

	internal static bd* ConstructString(bd* self, ushort* _Ptr, size_t _Count)
	{
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
		ul(self, _Ptr, _Count);
		return self;
	}

	/// <summary>
	/// Self must hold the empty state before MoveAssignString runs, because that method reads
	/// self's offset-20 word to decide whether to delete a buffer; uninitialised memory there could
	/// trigger a bogus delete.
	/// </summary>
	internal static bd* MoveConstructString(bd* self, bd* _Right)
	{
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
		MoveAssignString(self, _Right);
		return self;
	}

	/// <summary>
	/// Same call as the copy constructor makes, minus the reset, because self already holds a valid
	/// state.
	/// </summary>
	internal static bd* CopyAssignString(bd* self, bd* _Right)
	{
		return ul(self, _Right, (size_t)0u, unchecked((size_t)(-1)));
	}

	internal static ce* GetStringAllocator(bd* self, ce* result)
	{
		return result;
	}

	internal static size_t MaxSize(gr* self)
	{
		// Equals 2^30 - 1, the largest count of 4-byte elements whose byte size, 4,294,967,292,
		// still fits in 32 bits.
		return (size_t)1073741823;
	}

	/// <summary>
	/// The elements are plain pointers, so there is nothing to destroy. The int-vector overload
	/// below is empty for the same reason.
	/// </summary>
	internal static void DestroyRange(gr* self, ICustomSize** _First, ICustomSize** _Last)
	{
	}

	internal static void Deallocate(hk* self, ICustomSize** _Ptr, size_t __unnamed001)
	{
		delete((void*)_Ptr);
	}

	internal static ICustomSize** Allocate(hk* self, size_t _Count)
	{
		return aeh(_Count, (ICustomSize**)null);
	}

	internal static size_t MaxSize(gt* self)
	{
		return (size_t)1073741823;
	}

	internal static void DestroyRange(gt* self, int* _First, int* _Last)
	{
	}

	internal static void Deallocate(hm* self, int* _Ptr, size_t __unnamed001)
	{
		delete((void*)_Ptr);
	}

	internal static int* Allocate(hm* self, size_t _Count)
	{
		return aej(_Count, (int*)null);
	}

	/// <summary>
	/// Builds new flags from the mode bits: a clear bit 0 adds 4, a clear bit 1 adds 2, a set bit 3
	/// adds 8 and a set bit 2 adds 16. For example, mode 0 gives 6, mode 3 gives 0 and mode 4 gives
	/// 22.
	/// </summary>
	internal static int GetStreamMode(hj* self, int _Mode)
	{
		int num = _Mode & 1;
		int result = 0;
		if (num == 0)
		{
			result = 4;
		}
		if ((_Mode & 2) == 0)
		{
			result |= 2;
		}
		if ((_Mode & 8) != 0)
		{
			result |= 8;
		}
		if ((_Mode & 4) != 0)
		{
			result |= 16;
		}
		return result;
	}

	internal static bd* AssignFromString(bd* self, bd* _Right)
	{
		return ul(self, _Right, (size_t)0u, unchecked((size_t)(-1)));
	}

	/// <summary>
	/// True when _Ptr points into the current characters, from the data start up to but not
	/// including data + length × 2. With 3 characters at 0x1000, 0x1004 is inside, while the
	/// terminator at 0x1006 and a null pointer are not.
	/// </summary>
	internal static _Bool IsInside(bd* self, ushort* _Ptr)
	{
		if (_Ptr != null)
		{
			if ((uint)_Ptr >= (uint)((8 <= *(int*)((int)self + 20)) ? (*(int*)self) : ((int)self)) && (uint)(*(int*)((int)self + 16) * 2 + ((8 <= *(int*)((int)self + 20)) ? (*(int*)self) : ((int)self))) > (uint)_Ptr)
			{
				return true;
			}
		}
		return false;
	}

	internal static size_t MaxSize(hk* self)
	{
		return (size_t)1073741823;
	}

	internal static size_t MaxSize(hm* self)
	{
		return (size_t)1073741823;
	}

	/// <summary>
	/// Copies both iterators into locals and passes the allocator stored at offset 12 of the vector
	/// to aev; the int overload does the same with aex.
	/// </summary>
	internal static ICustomSize** CopyRange(gr* self, gs _First, gs _Last, ICustomSize** _Ptr)
	{
		_Nonscalar_ptr_iterator_tag _Tag = default(_Nonscalar_ptr_iterator_tag);
		gs _Right = _Last;
		gs _Left = _First;
		return aev(_Left, _Right, _Ptr, (hk*)((int)self + 12), _Tag);
	}

	internal static int* CopyRange(gt* self, gu _First, gu _Last, int* _Ptr)
	{
		_Nonscalar_ptr_iterator_tag _Tag = default(_Nonscalar_ptr_iterator_tag);
		gu _Right = _Last;
		gu _Left = _First;
		return aex(_Left, _Right, _Ptr, (hm*)((int)self + 12), _Tag);
	}

	/// <summary>
	/// The allocator keeps no state, so two allocators never differ; AllocatorsEqual likewise
	/// always returns true.
	/// </summary>
	internal static _Bool AllocatorsDiffer(ce* _Left, ce* _Right)
	{
		return false;
	}

	internal static ce* Forward(ce* _Arg)
	{
		return _Arg;
	}

	internal static bd* Forward(bd* _Arg)
	{
		return _Arg;
	}

	internal static void DestroyItems(ICustomSize** _First, ICustomSize** _Last, hk* _Al)
	{
	}

	internal static void DestroyItems(int* _First, int* _Last, hm* _Al)
	{
	}

	/// <summary>
	/// Linear search that returns the first slot equal to *_Val, or _Last when none matches. For
	/// [5, 7, 9], searching for 7 gives the second slot and searching for 4 gives _Last. An empty
	/// range returns _First, which equals _Last.
	/// </summary>
	internal static int* FindInt(int* _First, int* _Last, int* _Val)
	{
		if ((int)_First != (int)_Last)
		{
			int num = *_Val;
			while (*_First != num)
			{
				_First = (int*)((int)_First + 4);
				if ((int)_First == (int)_Last)
				{
					break;
				}
			}
		}
		return _First;
	}

	internal static gz* RecheckIterator(gz* _Iter, int* _Right)
	{
		*(int*)_Iter = (int)_Right;
		return _Iter;
	}

	internal static ICustomSize** UninitializedCopy(gs _First, gs _Last, ICustomSize** _Dest, hk* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Tag = default(_Nonscalar_ptr_iterator_tag);
		return aev(_First, _Last, _Dest, _Al, _Tag);
	}

	internal static int* UninitializedCopy(gu _First, gu _Last, int* _Dest, hm* _Al)
	{
		_Nonscalar_ptr_iterator_tag _Tag = default(_Nonscalar_ptr_iterator_tag);
		return aex(_First, _Last, _Dest, _Al, _Tag);
	}

	internal static _Bool AllocatorsEqual(ce* self, ce* other)
	{
		return true;
	}

	internal static _Scalar_ptr_iterator_tag PointerCategory(ICustomSize** first, ICustomSize** last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static void DestroyItems(ICustomSize** _First, ICustomSize** _Last, hk* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

	internal static _Scalar_ptr_iterator_tag PointerCategory(int* first, int* last)
	{
		return default(_Scalar_ptr_iterator_tag);
	}

	internal static void DestroyItems(int* _First, int* _Last, hm* _Al, _Scalar_ptr_iterator_tag __unnamed003)
	{
	}

	internal static gz* SetIterator(gz* self, int* _Right)
	{
		*(int*)self = (int)_Right;
		return self;
	}

	internal static int* Unchecked(gz* self)
	{
		return (int*)(*(int*)self);
	}

	internal static _Nonscalar_ptr_iterator_tag IteratorCategory(gs* self, ICustomSize*** other)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	internal static _Nonscalar_ptr_iterator_tag IteratorCategory(gu* self, int** other)
	{
		return default(_Nonscalar_ptr_iterator_tag);
	}

	/// <summary>
	/// A null destination counts as success without writing anything. Otherwise the first word of
	/// _Src is copied into _Pdest.
	/// </summary>
	internal static void AllocatorConstruct(hk* _Alval, ICustomSize** _Pdest, ICustomSize** _Src)
	{
		ICustomSize** target = _Pdest;
		void* place = (void*)_Pdest;
		_Bool _Ok = false;
		try
		{
			if (_Pdest == null)
			{
				_Ok = true;
			}
			else
			{
				*(int*)_Pdest = *(int*)_Src;
				_Ok = true;
			}
		}
		finally
		{
			// On failure, the placement delete runs on the same address; since that delete does
			// nothing, no memory is released. ConstructElement and ConstructAt follow the same
			// pattern.
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void AllocatorDestroy(hk* _Alval, ICustomSize** _Pdest)
	{
	}

	internal static void AllocatorConstruct(hm* _Alval, int* _Pdest, int* _Src)
	{
		int* target = _Pdest;
		void* place = (void*)_Pdest;
		_Bool _Ok = false;
		try
		{
			if (_Pdest == null)
			{
				_Ok = true;
			}
			else
			{
				*_Pdest = *_Src;
				_Ok = true;
			}
		}
		finally
		{
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void AllocatorDestroy(hm* _Alval, int* _Pdest)
	{
	}

	internal static void ConstructElement(hk* self, ICustomSize** _Ptr, ICustomSize** _Val)
	{
		ICustomSize** target = _Ptr;
		void* place = (void*)_Ptr;
		_Bool _Ok = false;
		try
		{
			if (_Ptr == null)
			{
				_Ok = true;
			}
			else
			{
				*(int*)_Ptr = *(int*)_Val;
				_Ok = true;
			}
		}
		finally
		{
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void DestroyElement(hk* self, ICustomSize** _Ptr)
	{
	}

	internal static void ConstructElement(hm* self, int* _Ptr, int* _Val)
	{
		int* target = _Ptr;
		void* place = (void*)_Ptr;
		_Bool _Ok = false;
		try
		{
			if (_Ptr == null)
			{
				_Ok = true;
			}
			else
			{
				*_Ptr = *_Val;
				_Ok = true;
			}
		}
		finally
		{
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void DestroyElement(hm* self, int* _Ptr)
	{
	}

	internal static ICustomSize** Forward(ICustomSize** _Arg)
	{
		return _Arg;
	}

	internal static int* Forward(int* _Arg)
	{
		return _Arg;
	}

	internal static void ConstructAt(ICustomSize** _Ptr, ICustomSize** _Val)
	{
		ICustomSize** target = _Ptr;
		void* place = (void*)_Ptr;
		_Bool _Ok = false;
		try
		{
			if (_Ptr == null)
			{
				_Ok = true;
			}
			else
			{
				*(int*)_Ptr = *(int*)_Val;
				_Ok = true;
			}
		}
		finally
		{
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void DestroyAt(ICustomSize** _Ptr)
	{
	}

	internal static void ConstructAt(int* _Ptr, int* _Val)
	{
		int* target = _Ptr;
		void* place = (void*)_Ptr;
		_Bool _Ok = false;
		try
		{
			if (_Ptr == null)
			{
				_Ok = true;
			}
			else
			{
				*_Ptr = *_Val;
				_Ok = true;
			}
		}
		finally
		{
			if (!_Ok)
			{
				delete((void*)target, place);
			}
		}
	}

	internal static void DestroyAt(int* _Ptr)
	{
	}

	/// <summary>
	/// Frees the delegate handle kept at offset 4 first, then frees the object itself only when bit
	/// 0 of flags is set.
	/// </summary>
	internal static void* DeleteDiscovererCallbacks(AppDataWrapperNS.MyDiscovererCallbacks* self, uint flags)
	{
		FreeDiscovererProgressRoot((et*)((int)self + 4));
		if ((flags & 1) != 0)
		{
			delete(self);
		}
		return self;
	}

	/// <summary>
	/// Releases only the handle, leaving the object's memory to its owner.
	/// </summary>
	internal static void DestroyDiscovererCallbacks(AppDataWrapperNS.MyDiscovererCallbacks* self)
	{
		FreeDiscovererProgressRoot((et*)((int)self + 4));
	}

	internal static nmspc_pompeius.IString* GetStringPointer(nmspc_pompeius.ie* self)
	{
		return (nmspc_pompeius.IString*)(*(int*)self);
	}

	/// <summary>
	/// Counts characters up to the terminating zero the way CharLength does, so "abc" gives 3, and
	/// then passes that count to ul. _Ptr must not be null, because its first character is read
	/// directly.
	/// </summary>
	internal static bd* ConstructString(bd* self, ushort* _Ptr)
	{
		*(int*)((int)self + 20) = 7;
		*(int*)((int)self + 16) = 0;
		*(short*)self = 0;
		ushort* ptr = _Ptr;
		if (*(short*)_Ptr != 0)
		{
			do
			{
				ptr = (ushort*)((int)ptr + 2);
			}
			while (*(short*)ptr != 0);
		}
		size_t num = (size_t)((int)((int)ptr - (int)_Ptr) >> 1);
		ul(self, _Ptr, num);
		return self;
	}

	internal static io* Begin(im* self, io* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal static io* End(im* self, io* result)
	{
		*(int*)result = *(int*)((int)self + 4);
		return result;
	}

	internal static TALREVIA.MediaSource** Dereference(ip* self)
	{
		return (TALREVIA.MediaSource**)(*(int*)self);
	}

	internal static ip* Increment(ip* self)
	{
		*(int*)self = *(int*)self + 4;
		return self;
	}

	internal static _Bool IteratorsDiffer(ip* self, ip* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) == 0;
	}

	/// <summary>
	/// Same length scan as the constructor above, but without resetting self first, because self
	/// already holds a valid state.
	/// </summary>
	internal static bd* AssignString(bd* self, ushort* _Ptr)
	{
		ushort* ptr = _Ptr;
		if (*(short*)_Ptr != 0)
		{
			do
			{
				ptr = (ushort*)((int)ptr + 2);
			}
			while (*(short*)ptr != 0);
		}
		size_t num = (size_t)((int)((int)ptr - (int)_Ptr) >> 1);
		return ul(self, _Ptr, num);
	}

	internal static _Bool IteratorsEqual(ip* self, ip* _Right)
	{
		return (byte)((*(int*)self == *(int*)_Right) ? 1 : 0) != 0;
	}

	internal static io* ConstructIterator(io* self, TALREVIA.MediaSource** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static ip* ConstructIterator(ip* self, TALREVIA.MediaSource** _Parg, _Container_base0* _Pvector)
	{
		*(int*)self = (int)_Parg;
		return self;
	}

	internal static void CopyIterator(ip* self, ip* source)
	{
	}

	/// <summary>
	/// Any reason value other than uint.MaxValue means a DllMain call is in progress.
	/// </summary>
	internal static _Bool IsInDllMain()
	{
		if (__native_dllmain_reason != uint.MaxValue)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 1 is the standard process-attach reason and 0 the standard process-detach reason.
	/// </summary>
	internal static _Bool IsInProcessAttach()
	{
		return (byte)((__native_dllmain_reason == 1u) ? 1 : 0) != 0;
	}

	internal static _Bool IsInProcessDetach()
	{
		return (byte)((__native_dllmain_reason == 0u) ? 1 : 0) != 0;
	}

	internal static _Bool IsInVcclrit()
	{
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false only while DllMain is handling process attach or process detach and no vcclrit
	/// reason is set. Outside DllMain, with a vcclrit reason, or for other reasons such as thread
	/// attach (2), it returns true.
	/// </summary>
	internal static _Bool IsSafeForManagedCode()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		if ((byte)((__native_dllmain_reason == 1u) ? 1 : 0) == 0 && (byte)((__native_dllmain_reason == 0u) ? 1 : 0) == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps both failures: the one that stopped loading and the one raised while cleaning up after
	/// it.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the 16-byte native layout: a 4-byte first field, two 2-byte fields, then eight single
	/// bytes.
	/// </summary>
	[SecuritySafeCritical]
	internal static Guid ToGuid(_GUID* guid)
	{
		return new Guid((uint)(*(int*)guid), *(ushort*)((int)guid + 4), *(ushort*)((int)guid + 6), *(byte*)((int)guid + 8), *(byte*)((int)guid + 9), *(byte*)((int)guid + 10), *(byte*)((int)guid + 11), *(byte*)((int)guid + 12), *(byte*)((int)guid + 13), *(byte*)((int)guid + 14), *(byte*)((int)guid + 15));
	}

	[SecuritySafeCritical]
	internal static int DefaultDomainCallback(void* cookie)
	{
		// Passes a boxed int to GC.KeepAlive and reports success with 0.
		GC.KeepAlive((object)int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		// Both rs and ru must be cleared, as UninitializeDefaultDomain does, before this can
		// report true again.
		if ((ago() && !rs) || (agp() && !ru && __native_startup_state == __enative_startup_state.__uninitialized))
		{
			return true;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeInitialized()
	{
		return rt;
	}

	/// <summary>
	/// Each Reset method sets one shared state field back to its starting value and leaves the
	/// others untouched.
	/// </summary>
	internal static void ResetMarkedForUnload()
	{
		markedForUnloadCount = 0;
	}

	internal static void ResetUnloadStarted()
	{
		unloadStartedFlag = 0;
	}

	internal static void ResetInvokingUninitializers()
	{
		invokingUninitializers = false;
	}

	internal static void ResetLanguageSupportLoadState()
	{
		languageSupportLoadState = b.Progress.State.Undefined;
	}

	internal static void ResetDllMainLoadState()
	{
		dllMainLoadState = b.Progress.State.Undefined;
	}

	internal static void ResetDomainUnloadState()
	{
		domainUnloadState = b.Progress.State.Undefined;
	}

	internal static void ResetProcessUnloadState()
	{
		processUnloadState = b.Progress.State.Undefined;
	}

	[SecurityCritical]
	internal static void InitializeDefaultAppDomain(LanguageSupport* self)
	{
		// The message is set before ags runs, so a failure during that step is reported with this
		// text when Initialize reads it back through GetMessage.
		SetMessage((jo*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		ags();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void InitializeUninitializer(LanguageSupport* self)
	{
		// Same message step as above, then DomainUnload is registered with the module
		// uninitializer.
		SetMessage((jo*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	[SecurityCritical]
	internal static void UninitializeAppDomain()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Calls _exit_callback and clears rs. When sd is set, it also runs _cexit, returns the startup
	/// state to uninitialised and clears sd. ru is cleared last and 0 is returned.
	/// </summary>
	[SecurityCritical]
	internal static int UninitializeDefaultDomain(void* cookie)
	{
		_exit_callback();
		rs = false;
		if (sd)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			sd = false;
		}
		ru = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[PrePrepareMethod]
	internal static void DomainUnload(object source, EventArgs arguments)
	{
		// Interlocked.Exchange lets exactly one caller through until ResetUnloadStarted clears the
		// flag. The counter rv is decremented, and ahj runs only for the caller that takes it to
		// zero: with rv at 2, it drops to 1 and ahj is skipped.
		if (markedForUnloadCount != 0 && Interlocked.Exchange(ref unloadStartedFlag, 1) == 0)
		{
			bool lastUnload = Interlocked.Decrement(ref rv) == 0;
			UninitializeAppDomain();
			if (lastUnload)
			{
				ahj();
			}
		}
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Cleanup(LanguageSupport* self, Exception innerException)
	{
		// Undoes the increment that Initialize made. Any failure here is wrapped together with the
		// original exception. The second catch covers thrown values that do not derive from
		// Exception.
		try
		{
			bool num = Interlocked.Decrement(ref rv) == 0;
			UninitializeAppDomain();
			if (num)
			{
				ahj();
			}
		}
		catch (Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		AllocateMessageHandle((jo*)self);
		return self;
	}

	[SecurityCritical]
	internal static void DestroyLanguageSupport(LanguageSupport* self)
	{
		FreeMessageHandle((jo*)self);
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Initialize(LanguageSupport* self)
	{
		// The flag records whether rv was incremented, so the catch blocks only call Cleanup,
		// which decrements it, after a matching increment.
		_Bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetMessage((jo*)self, "The C++ module failed to load.\n");
			// The increment and the flag are set inside the finally of a constrained region, so an
			// asynchronous abort cannot fall between the two and leave rv counted with the flag
			// still false.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref rv);
				flag = true;
			}
			ahg(self);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				Cleanup(self, ex);
			}
			// GetMessage returns whichever text the most recent SetMessage stored, so the error
			// names the step that was running when loading failed.
			ThrowModuleLoadException(GetMessage((jo*)self), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(self, null);
			}
			ThrowModuleLoadException(GetMessage((jo*)self), (Exception)null);
		}
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static jo* AllocateMessageHandle(jo* self)
	{
		// Allocates a handle with a null target; SetMessage later replaces the target without
		// reallocating. FreeMessageHandle must release it.
		IntPtr handle = (IntPtr)GCHandle.Alloc((object)null);
		*(int*)self = (int)handle;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeMessageHandle(jo* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)handle;
		gCHandle.Free();
		*(int*)self = 0;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static jo* SetMessage(jo* self, string message)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)handle;
		gCHandle.Target = message;
		return self;
	}

	[SecuritySafeCritical]
	internal static string GetMessage(jo* self)
	{
		IntPtr handle = new IntPtr(*(int*)self);
		GCHandle gCHandle = (GCHandle)handle;
		return (string)gCHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static ValueType GetLockHandle()
	{
		// Returns the stored handle boxed as a GCHandle, or null while no handle is stored.
		if (lockHandle != null)
		{
			IntPtr handle = new IntPtr(lockHandle);
			return (ValueType)GCHandle.FromIntPtr(handle);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void SetLockObject(object value)
	{
		lockHandle = null;
		ahw(value);
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsLockCreated()
	{
		if (ahx() != null)
		{
			return true;
		}
		return false;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddLockReference()
	{
		// The first reference creates a fresh lock object and restarts the count at 0, so this
		// call leaves it at 1.
		if (!IsLockCreated())
		{
			SetLockObject(new object());
			lockRefCount = 0;
		}
		lockRefCount++;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseLockReference()
	{
		// A count reaching 0 calls ahy. A ReleaseLockReference without a matching AddLockReference
		// would take the count below the one the lock was created with.
		lockRefCount--;
		if (lockRefCount == 0)
		{
			ahy();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(ahx());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(ahx());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockCreated())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockCreated())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CreateLock()
	{
		AddLockReference();
		return IsLockCreated();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void DestroyLock()
	{
		ReleaseLockReference();
	}

	[SecurityCritical]
	internal static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		// Returns 0 only when func was stored. A null func, a missing lock or an
		// OutOfMemoryException all return -1.
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryEnterLock())
		{
			try
			{
				delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
				delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
				int usedBytes = (int)((int)end - (int)begin);
				// The block grows when the used slot count reaches the recorded size. At 32 slots
				// and 128 bytes, it grows to 256 bytes and 64 slots. At 1000 slots, it grows by
				// 2048 bytes to 6048 bytes and 1512 slots, so bytes and slots stay in step.
				if (*__pexit_list_size - 1 < (uint)usedBytes >> 2)
				{
					try
					{
						uint currentBytes = *__pexit_list_size * 4;
						uint extraBytes = (currentBytes < 2048u) ? currentBytes : 2048u;
						IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(currentBytes + extraBytes)));
						// ReAllocHGlobal may move the block, so the end pointer is rebuilt from
						// the new base plus the byte count already in use.
						end = (delegate*<void>*)((int)grown.ToPointer() + usedBytes);
						begin = (delegate*<void>*)grown.ToPointer();
						uint listSize = *__pexit_list_size;
						uint extraEntries = (512u < listSize) ? 512u : listSize;
						*__pexit_list_size = listSize + extraEntries;
					}
					catch (OutOfMemoryException)
					{
						// If the larger growth fails, this retries with only 16 extra bytes, which
						// is room for exactly the 4 slots the count is raised by.
						IntPtr grown = Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(*__pexit_list_size * 4 + 16)));
						// Rebuilds the end pointer from its distance to the old base, so it points
						// into the moved block.
						end = (delegate*<void>*)((int)grown.ToPointer() - (int)begin + (int)end);
						begin = (delegate*<void>*)grown.ToPointer();
						*__pexit_list_size += 4;
					}
				}
				*end = func;
				end = (delegate*<void>*)((int)end + 4);
				registered = func;
				*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
				*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
			}
			catch (OutOfMemoryException)
			{
			}
			finally
			{
				TryExitLock();
			}
		}
		return (registered != null) ? 0 : (-1);
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		// Allocates 128 bytes, which is 32 slots of 4 bytes. si and sj receive the same encoded
		// pointer and sh the count 32. Returns 1 only when the lock exists; otherwise it returns 0
		// and allocates nothing.
		if (CreateLock() == flag)
		{
			IntPtr source = Marshal.AllocHGlobal(128);
			si = (delegate*<void>*)EncodePointer(source.ToPointer());
			sj = si;
			sh = 32u;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static int _initatexit_app_domain()
	{
		bool flag = true;
		// Sets up the app-domain list the same way, an empty 32-slot block with equal encoded
		// begin and end pointers, but returns 1 even when the lock could not be created.
		if (CreateLock() == flag)
		{
			IntPtr source = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(source.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// ThisModule anchors the lookup, so the handle refers to the module that contains this
		// code.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata token, resolves it to a method in this module, and
	/// returns that method's native entry point as a function pointer.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
