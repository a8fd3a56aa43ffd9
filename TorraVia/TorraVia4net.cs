/*
 * Declares managed wrappers for a set of COM classes: interfaces and classes marked ComImport
 * whose extern methods the runtime forwards to the COM objects. Each call marshals strings as
 * BSTRs and object arguments as IDispatch pointers. The unload observer class also raises an
 * OnUnload event. That event is routed through an event provider, which finds the object's
 * connection point and advises one sink helper per subscribed delegate. Apart from that provider
 * and the sink helper, every member is an extern declaration with no managed body.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Threading;
namespace TorraVia
{
	/// <summary>
	/// Ordinary managed interface with the same three members and dispatch IDs as
	/// IIProcessUnloadObserver, but without ComImport or a GUID; IProcessUnloadObserverClass
	/// implements both.
	/// </summary>
	public interface IProcessUnloadObserver
	{
		[DispId(0x000001)]
		void StartObserving([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName, [In] int lTimeInterval);
		[DispId(0x000002)]
		bool IsProcessInMemory([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName);
		[DispId(0x000003), TypeLibFunc(TypeLibFuncFlags.FHidden)]
		void FireOnUnload();
	}
	/// <summary>
	/// Instantiating this type creates the COM class with this GUID. ComSourceInterfaces names its
	/// event interface in a null-separated, double-null-terminated list.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("41EB903A-F5F0-4402-9349-1DC74A85DD22")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ComSourceInterfaces("TorraVia._IIProcessUnloadObserverEvents\0\0")]
	public class IProcessUnloadObserverClass : IIProcessUnloadObserver, IProcessUnloadObserver, _IIProcessUnloadObserverEvents_Event
	{
		
		/// <summary>
		/// extern with InternalCall means the runtime supplies the body and dispatches the call to
		/// the underlying COM object; one method satisfies the matching member of both observer
		/// interfaces.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		public virtual extern void StartObserving([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName, [In] int lTimeInterval);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		public virtual extern bool IsProcessInMemory([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000003), TypeLibFunc(TypeLibFuncFlags.FHidden)]
		public virtual extern void FireOnUnload();
		
		/// <summary>
		/// The runtime supplies this event's accessors, which reach the provider type named by
		/// ComEventInterface on _IIProcessUnloadObserverEvents_Event.
		/// </summary>
		public virtual extern event _IIProcessUnloadObserverEvents_OnUnloadEventHandler OnUnload;
	}
	/// <summary>
	/// Dispatch-only outgoing interface: its GUID is what Init passes to FindConnectionPoint, and
	/// the COM object calls OnUnload on advised sinks through dispatch ID 1.
	/// </summary>
	[ComImport]
	[Guid("C188AD75-5B10-411D-A7C1-2B5DC1F8A174")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	public interface _IIProcessUnloadObserverEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		void OnUnload();
	}
	/// <summary>
	/// Ties this managed event interface to the COM source interface and to the provider class that
	/// performs subscription.
	/// </summary>
	[ComEventInterface(typeof(_IIProcessUnloadObserverEvents), typeof(_IIProcessUnloadObserverEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IIProcessUnloadObserverEvents_Event
	{
		event _IIProcessUnloadObserverEvents_OnUnloadEventHandler OnUnload;
	}
	[ComVisible(false)]
	public delegate void _IIProcessUnloadObserverEvents_OnUnloadEventHandler();
	
	/// <summary>
	/// One instance exists per subscribed delegate. It is the COM-facing sink passed to Advise, and
	/// it holds the cookie that remove later hands to Unadvise.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IIProcessUnloadObserverEvents_SinkHelper : _IIProcessUnloadObserverEvents
	{
		public _IIProcessUnloadObserverEvents_OnUnloadEventHandler m_OnUnloadDelegate;
		/// <summary>
		/// Filled by Advise; stays 0 until then.
		/// </summary>
		public int m_dwCookie;
		public void OnUnload()
		{
			// The delegate is assigned only after Advise returns, so a call arriving between the
			// two finds null and is ignored rather than throwing.
			if (m_OnUnloadDelegate != null) 
			{
				m_OnUnloadDelegate();
			}

		}
		internal _IIProcessUnloadObserverEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnUnloadDelegate = null;
		}
	}
	
	/// <summary>
	/// Implements the managed OnUnload event for one COM object, which is supplied as its
	/// connection point container. Locking this instance serialises add and remove, which share the
	/// connection point and the helper list.
	/// </summary>
	internal sealed class _IIProcessUnloadObserverEvents_EventProvider : TorraVia._IIProcessUnloadObserverEvents_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// Looks up the connection point for the outgoing interface and starts an empty helper
		/// list. It runs on the first add, and again on the first add after the last remove has
		/// released everything.
		/// </summary>
		private void Init()
		{
			Guid g = typeof(_IIProcessUnloadObserverEvents).GUID;
			this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out this.m_ConnectionPoint);
			this.m_aEventSinkHelpers = new ArrayList();
		}
		public event _IIProcessUnloadObserverEvents_OnUnloadEventHandler OnUnload
		{
		add
		{
			Monitor.Enter(this);
			try
			{
				// m_ConnectionPoint doubles as the initialised flag: it is null before the first
				// add and after the last remove.
				if (this.m_ConnectionPoint == null)
				{
					this.Init();
				}
				TorraVia._IIProcessUnloadObserverEvents_SinkHelper helper = new TorraVia._IIProcessUnloadObserverEvents_SinkHelper();
				// Advise registers the sink with the COM object and writes the cookie into the
				// helper. The helper then goes into the list so remove can find it by its
				// delegate.
				this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
				helper.m_OnUnloadDelegate = value;
				this.m_aEventSinkHelpers.Add(helper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		remove
		{
			Monitor.Enter(this);
			try
			{
				// Removing before any add, or after the last remove has nulled the list, does
				// nothing.
				if (this.m_aEventSinkHelpers != null)
				{
					int count = this.m_aEventSinkHelpers.Count;
					int index = 0;
					if (0 < count)
					{
						TorraVia._IIProcessUnloadObserverEvents_SinkHelper helper;
						do 
						{
							helper = (TorraVia._IIProcessUnloadObserverEvents_SinkHelper)this.m_aEventSinkHelpers[index];
							// Linear search for the first helper whose delegate equals value. Only
							// that one is unadvised, so a delegate added twice needs two removes,
							// and an unknown delegate changes nothing.
							if (helper.m_OnUnloadDelegate != null && (System.Delegate.Equals(helper.m_OnUnloadDelegate, value)))
							{
								this.m_aEventSinkHelpers.RemoveAt(index);
								this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
								// count was taken before RemoveAt, so count <= 1 means the list is
								// now empty. The connection point is released and both fields
								// cleared, which makes the next add run Init again.
								if (count <= 1)
								{
									Marshal.ReleaseComObject(this.m_ConnectionPoint);
									this.m_ConnectionPoint = null;
									this.m_aEventSinkHelpers = null;
								}
								break;
							}
							index++;
						} while (index < count);
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		}
		public _IIProcessUnloadObserverEvents_EventProvider(object pContainer)
		{
			// The cast throws InvalidCastException unless the object exposes
			// IConnectionPointContainer.
			this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
		}
		public void Dispose()
		{
			// Only suppresses finalisation; advised sinks stay registered until their delegates
			// are removed.
			System.GC.SuppressFinalize(this);
		}
	}
	
	/// <summary>
	/// ComImport interfaces without an InterfaceType attribute are called as dual, through vtable
	/// slots taken from declaration order, so these members must stay in the order the COM
	/// interface defines.
	/// </summary>
	[ComImport]
	[Guid("0FE34F58-99CE-4F1C-8276-913A292E63EB")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
	public interface IOutlookFolders
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		bool PickOutlookFolder([In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000005)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFolderNameByID([In, MarshalAs(UnmanagedType.IDispatch)] object FolderID, [In, MarshalAs(UnmanagedType.IDispatch)] object StoreID, [In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000007)]
		void ResetStoreIDCursor();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000008)]
		int GetNextStoreIDPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000009)]
		void ResetFolderIDCursor();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x00000A)]
		int GetNextFolderIDPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x00000B)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFolderPathByID([In, MarshalAs(UnmanagedType.IDispatch)] object FolderID, [In, MarshalAs(UnmanagedType.IDispatch)] object StoreID, [In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
	}
	/// <summary>
	/// Instantiating this type creates the COM class with this GUID. Its extern members use the
	/// same dispatch IDs as IOutlookFolders.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("38420E84-A04D-4BCD-9A38-6A793F10AB41")]
	public class OutlookFoldersClass : IOutlookFolders, OutlookFolders
	{
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		public virtual extern bool PickOutlookFolder([In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000005)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetFolderNameByID([In, MarshalAs(UnmanagedType.IDispatch)] object FolderID, [In, MarshalAs(UnmanagedType.IDispatch)] object StoreID, [In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000007)]
		public virtual extern void ResetStoreIDCursor();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000008)]
		public virtual extern int GetNextStoreIDPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000009)]
		public virtual extern void ResetFolderIDCursor();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x00000A)]
		public virtual extern int GetNextFolderIDPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x00000B)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetFolderPathByID([In, MarshalAs(UnmanagedType.IDispatch)] object FolderID, [In, MarshalAs(UnmanagedType.IDispatch)] object StoreID, [In, MarshalAs(UnmanagedType.BStr)] string bstrProfileName);
	}
	/// <summary>
	/// Carries the same GUID as IOutlookFolders and adds no members.
	/// </summary>
	[Guid("0FE34F58-99CE-4F1C-8276-913A292E63EB"), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface OutlookFolders : IOutlookFolders
	{
	}
	
	/// <summary>
	/// Both methods return a BSTR; CalculateMD5 takes a string argument, while CalcMD5 takes an
	/// IDispatch object.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
	[ComImport, Guid("B5168A35-DFF1-49A2-A486-51310743128D")]
	public interface IHashCalculator
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string CalculateMD5([In, MarshalAs(UnmanagedType.BStr)] string bstrText);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string CalcMD5([In, MarshalAs(UnmanagedType.IDispatch)] object pText);
	}
	
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("439CFE8B-8413-4DCD-9BCE-B446A08EF972")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class HashCalculatorClass : IHashCalculator, HashCalculator
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string CalculateMD5([In, MarshalAs(UnmanagedType.BStr)] string bstrText);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string CalcMD5([In, MarshalAs(UnmanagedType.IDispatch)] object pText);
	}
	
	/// <summary>
	/// Shares its GUID with HashCalculatorClass and adds no members.
	/// </summary>
	[ComImport, Guid("439CFE8B-8413-4DCD-9BCE-B446A08EF972"), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface HashCalculator : IHashCalculator
	{
	}
	
	/// <summary>
	/// COM-side counterpart of IProcessUnloadObserver with its own GUID; member order and dispatch
	/// IDs match it.
	/// </summary>
	[ComImport, Guid("BE60FE83-4A62-449A-8AD8-CE27146B7BD5"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual)]
	public interface IIProcessUnloadObserver
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		void StartObserving([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName, [In] int lTimeInterval);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		bool IsProcessInMemory([In, MarshalAs(UnmanagedType.BStr)] string bstrProcessName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[TypeLibFunc(TypeLibFuncFlags.FHidden)]
		[DispId(0x000003)]
		void FireOnUnload();
	}
	
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("30E9A1F9-9B22-4D26-91CF-C6CC2D9BC2D9"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class BSTRConverterClass : IBSTRConverter, BSTRConverter
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		public virtual extern int GetNextStringPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000003)]
		public virtual extern void ResetBSTRCursor();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000004)]
		public virtual extern void ResetBSTR();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000005)]
		public virtual extern void AppendNextStringPortion([In, MarshalAs(UnmanagedType.BStr)] string bstrStrPortion);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000006)]
		public virtual extern int GetBSTRLength();
	}
	
	/// <summary>
	/// Dispatch IDs run from 2 to 6 with none at 1. The declaration order here also fixes the
	/// vtable slots, so it must not change.
	/// </summary>
	[ComImport, Guid("7ED65EBC-4D19-4D3C-8DB8-EBAA9C54C8CD"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
	public interface IBSTRConverter
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		int GetNextStringPortion([MarshalAs(UnmanagedType.BStr)] out string pbstrStrPortion, [In] int lStrLen);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000003)]
		void ResetBSTRCursor();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000004)]
		void ResetBSTR();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000005)]
		void AppendNextStringPortion([In, MarshalAs(UnmanagedType.BStr)] string bstrStrPortion);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000006)]
		int GetBSTRLength();
	}
	
	/// <summary>
	/// Shares its GUID with BSTRConverterClass and adds no members.
	/// </summary>
	[ComImport, Guid("30E9A1F9-9B22-4D26-91CF-C6CC2D9BC2D9"), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface BSTRConverter : IBSTRConverter
	{
	}
	
	/// <summary>
	/// Instantiating this type creates the COM class with this GUID; its members mirror
	/// IOLProfileEnumerator with the same dispatch IDs.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[Guid("0B606855-71B2-4995-B00B-4315DE98D4B4")]
	public class OLProfileEnumeratorClass : IOLProfileEnumerator, OLProfileEnumerator
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		public virtual extern bool EnumerateOutlookProfiles();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		public virtual extern int GetProfilesNumber();
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000003)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetProfileByNumber([In] int lProfNum);
	}
	
	[ComImport, Guid("0B606855-71B2-4995-B00B-4315DE98D4B4"), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface OLProfileEnumerator : IOLProfileEnumerator
	{
	}
	
	[ComImport, Guid("190CA6EA-95EC-4C34-BC63-0EF5BC081897"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden)]
	public interface IOLProfileEnumerator
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000001)]
		bool EnumerateOutlookProfiles();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000002)]
		int GetProfilesNumber();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(0x000003)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetProfileByNumber([In] int lProfNum);
	}
}
