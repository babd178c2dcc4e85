using System;
using System.Runtime.InteropServices;
using std;

namespace std
{
    /// <summary>
    /// A list of native strings in unmanaged memory: count pointers, each to a copy of one name.
    /// </summary>
    internal unsafe struct vector
    {
        public sbyte** items;
        public uint count;
    }
}

namespace flex_licensing
{
    /// <summary>
    /// The native licence manager behind CLicenseManager, in unmanaged memory.
    /// </summary>
    internal struct CFlexLicenseManager
    {
        public vector featureList;
    }

    /// <summary>
    /// The native functions CLicenseManager calls. Every block is taken from and given back to
    /// unmanaged memory through Marshal.
    /// </summary>
    internal static unsafe partial class NativeMethods
    {
        public static CFlexLicenseManager* CreateLicenseManager()
        {
            CFlexLicenseManager* manager = (CFlexLicenseManager*)Marshal.AllocHGlobal(sizeof(CFlexLicenseManager));
            *manager = new CFlexLicenseManager();
            return manager;
        }

        /// <summary>
        /// Frees the names, the list and the manager itself. A null manager is left alone.
        /// </summary>
        public static void DeleteLicenseManager(CFlexLicenseManager* manager)
        {
            if (manager != null)
            {
                ClearFeatures(manager);
                Marshal.FreeHGlobal((IntPtr)manager);
            }
        }

        /// <summary>
        /// Copies the name into native memory and appends it to the feature list.
        /// </summary>
        public static void AddFeature(CFlexLicenseManager* manager, String feature)
        {
            vector* list = &manager->featureList;
            IntPtr size = (IntPtr)((list->count + 1) * sizeof(sbyte*));

            list->items = (sbyte**)(list->items == null
                ? Marshal.AllocHGlobal(size)
                : Marshal.ReAllocHGlobal((IntPtr)list->items, size));
            list->items[list->count] = (sbyte*)Marshal.StringToHGlobalAnsi(feature);
            ++list->count;
        }

        public static void ClearFeatures(CFlexLicenseManager* manager)
        {
            uint index = 0;
            vector* list = &manager->featureList;

            for (index = 0; index < list->count; ++index)
            {
                Marshal.FreeHGlobal((IntPtr)list->items[index]);
            }
            Marshal.FreeHGlobal((IntPtr)list->items);
            list->items = null;
            list->count = 0;
        }

        public static uint GetListCount(vector* list)
        {
            return list->count;
        }

        public static sbyte** GetListAt(vector* list, uint index)
        {
            return &list->items[index];
        }

        public static sbyte* GetCString(sbyte** item)
        {
            return *item;
        }
    }
}
