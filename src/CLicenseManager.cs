/*
 * Wraps a native license manager object in a managed class: the constructor creates it, feature
 * names are pushed into it one at a time and read back as a fresh ArrayList, and Dispose frees it.
 * The instance holds one native pointer, created by the constructor, used by every member and set
 * to null by Dispose, so Dispose must come last. The static minitialize and mterminate call the
 * native DLL initialize and terminate entry points and turn any thrown exception into a status of
 * 0. Native error numbers become component error codes by their position in FLEXLM_ERRORS, and
 * CreateException wraps such a code in a CCustomException.
 */
using System;
using System.Collections;
using custom_exception;
using std;

namespace flex_licensing
{
    public partial class CLicenseManager
    {
        /// <summary>
        /// Native object owned by this instance. It is null after Dispose. The Features getter
        /// dereferences it directly to reach featureList, so that getter must not run after
        /// Dispose.
        /// </summary>
        private unsafe CFlexLicenseManager* baseClass = null;

        /// <summary>
        /// Used only by CreateException, which joins CLASS_NAME, COMMA_SPACE and the function name
        /// into one label and passes COMP_SOURCE unchanged.
        /// </summary>
        private static String CLASS_NAME = "CLicenseManager";
        private static String COMP_SOURCE = "flex_licensing";
        private static String COMMA_SPACE = ", ";

        public unsafe CLicenseManager()
        {
            baseClass = NativeMethods.CreateLicenseManager();
        }

        /// <summary>
        /// Appends one name to the native feature list; any check on empty or repeated names is
        /// left to the native call.
        /// </summary>
        public unsafe void AddFeature(String feature)
        {
            NativeMethods.AddFeature(baseClass, feature);
        }

        /// <summary>
        /// Frees the native object and its names. baseClass is null afterwards, so a second call
        /// does nothing.
        /// </summary>
        private unsafe void ReleaseBaseClass()
        {
            NativeMethods.DeleteLicenseManager(baseClass);
            baseClass = null;
        }

        public static int minitialize()
        {
            int status = 1;

            try
            {
                // Any managed exception from the native call, such as a missing entry point, lands
                // in the catch below.
                status = NativeMethods.__crt_dll_initialize();
            }
            catch (Exception ex)
            {
                // The failure is only printed to the console; callers see nothing but the 0
                // status.
                Console.WriteLine(ex.Message);
                status = 0;
            }
            return status;
        }

        public static int mterminate()
        {
            int status = 1;

            try
            {
                // Handled the same way as minitialize: a thrown exception becomes status 0,
                // otherwise the native result is returned as is.
                status = NativeMethods.__crt_dll_terminate();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                status = 0;
            }

            return status;
        }

        public unsafe void ClearFeatures()
        {
            NativeMethods.ClearFeatures(baseClass);
        }
        public unsafe ArrayList Features
        {
            // Appends each item through AddFeature without clearing first, so assigning a list
            // adds to the features already present; call ClearFeatures before it to replace them.
            // A null list throws at value.Count, and a non-string item throws at the cast.
            set
            {
                int i = 0;
                String feature = null;

                for (i = 0; i < value.Count; ++i)
                {
                    // Items already added before a failing cast stay in the native list.
                    feature = (String)value[i];
                    AddFeature(feature);
                }
            }
            get
            {
                uint index = 0;
                ArrayList a_features = null;
                String feature = null;

                // A new list is built on every read, so changes made to the returned ArrayList do
                // not reach the native list.
                a_features = new ArrayList();

                // The native count is read again on each pass, and each element's C string is
                // copied into a managed String.
                for (index = 0; index < NativeMethods.GetListCount(&baseClass->featureList); ++index)
                {
                    feature = new String(NativeMethods.GetCString(NativeMethods.GetListAt(&baseClass->featureList, index)));
                    a_features.Add(feature);
                }
                return a_features;
            }
        }
        public int GetErrorCode(int errNo)
        {
            int i = 0;
            Array fError_Codes;
            const int firstErrNo = 3281;
            int error_code = errNo;

            // Zero means no error and is returned unchanged without touching the enum.
            if (errNo != 0)
            {
                // Enum.GetValues orders values by their unsigned bit pattern, so the negative
                // members come out as -602, -601, -600, -170 ... -1; reversing gives -1, -2, ...,
                // -170, -600, -601, -602.
                fError_Codes = Enum.GetValues(typeof(FLEXLM_ERRORS));
                Array.Reverse(fError_Codes);

                for (i = 0; i < fError_Codes.Length; ++i)
                {
                    int enumError = (int)fError_Codes.GetValue(i);
                    // Enum values are unique, so at most one index matches; numbers that match no
                    // member keep their own value, for example 7 stays 7 and -171 stays -171.
                    if (errNo == enumError)
                    {
                        // The code is the position in the reversed order plus 3281: -1 gives 3281,
                        // -5 gives 3285, -170 (index 169) gives 3450 and -602 (index 172) gives
                        // 3453.
                        error_code = i + firstErrNo;
                    }
                }
            }
            return error_code;
        }
        public CCustomException CreateException(int errorID, String functionName, String trace)
        {
            int errNo = 0;
            String class_function = null;

            // Maps the native error number to the component code before it is stored in the
            // exception.
            errNo = GetErrorCode(errorID);
            class_function = CLASS_NAME;
            class_function += COMMA_SPACE;
            class_function += functionName;

            return new CCustomException((uint)errNo, COMP_SOURCE, class_function, trace);
        }

        public void Dispose()
        {
            // Finalization is suppressed before the native object is freed.
            GC.SuppressFinalize(this);
            ReleaseBaseClass();
        }
    }

    /// <summary>
    /// Native error numbers. GetErrorCode relies on this set: -1 to -170 with no gaps, then -600 to
    /// -602. Adding, removing or renumbering a member shifts the codes computed for every member
    /// that comes after it in that order.
    /// </summary>
    internal enum FLEXLM_ERRORS
    {
        LIC_FLEX_INVALID_PARAM = -602,
        LIC_FLEX_AUTH_NOT_FOUND = -601,
        LIC_FLEX_NOFEATURE = -600,
        LIC_LM_TS_BADDATE = -170,
        LIC_LM_ACTIVATION = -169,
        LIC_LM_ENTLNOTINCLUDE = -168,
        LIC_LM_ENTLEXCLUDE = -167,
        LIC_LM_NOT_ALLOWED = -166,
        LIC_LM_NO_REPAIRS_LEFT = -165,
        LIC_LM_RETURNEXCEEDSMAX = -164,
        LIC_LM_CANTRETURN = -163,
        LIC_LM_BAD_ACT_RESP = -162,
        LIC_LM_TS_NO_FULFILL_MATCH = -161,
        LIC_LM_BAD_ACTREQ = -160,
        LIC_LM_BAD_FULFILLMENT = -159,
        LIC_LM_TS_OPEN = -158,
        LIC_LM_REPAIR_NEEDED = -157,
        LIC_LM_BADAUTH = -156,
        LIC_LM_LK_REQ = -155,
        LIC_LM_BADCODE_V84_SIGN2 = -154,
        LIC_LM_BADCODE_V84_SIGN = -153,
        LIC_LM_BADCODE_V84_LK = -152,
        LIC_LM_BADCODE_V81_SIGN2 = -151,
        LIC_LM_BADCODE_V81_SIGN = -150,
        LIC_LM_BADCODE_V81_LK = -149,
        LIC_LM_BADCODE_V80_SIGN = -148,
        LIC_LM_BADCODE_V80_LK = -147,
        LIC_LM_BADCODE_V71_SIGN = -146,
        LIC_LM_BADCODE_V71_LK = -145,
        LIC_LM_REDUNDANT_SIGNATURES = -144,
        LIC_LM_UNCOUNTED_NOT_SUPPORTED = -143,
        LIC_LM_INVALID_SIGNATURE = -142,
        LIC_LM_SOCKET_BROKEN_PIPE = -141,
        LIC_LM_BADCOMMAND = -140,
        LIC_LM_TIMEOUT = -139,
        LIC_LM_BADINDEX = -138,
        LIC_LM_EVENTLOG_WRITE_ERR = -137,
        LIC_LM_EVENTLOG_DISABLED = -136,
        LIC_LM_EVENTLOG_INIT_ERR = -135,
        LIC_LM_NULL_JOB_HANDLE = -134,
        LIC_LM_NOTSUPPORTED = -133,
        LIC_LM_BADMEMORYACCESS = -132,
        LIC_LM_EMPTYSTRING = -131,
        LIC_LM_BADHANDLE = -130,
        LIC_LM_NULLPOINTER = -129,
        LIC_LM_BORROW_MATCH_ERR = -128,
        LIC_LM_COMPOSITEID_ITEM_ERR = -127,
        LIC_LM_COMPOSITEID_INIT_ERR = -126,
        LIC_LM_CANT_CHECKOUT_JUST_PACKAGE = -125,
        LIC_LM_BORROW_RETURN_SERVER_ERR = -124,
        LIC_LM_BORROW_RETURN_EARLY_ERR = -123,
        LIC_LM_BORROW_DELETE_ERR = -122,
        LIC_LM_FLOATOK_ONEHOSTID = -121,
        LIC_LM_BORROW_DOWN = -120,
        LIC_LM_MUST_BE_LOCAL = -119,
        LIC_LM_BORROW_EXPIRED = -118,
        LIC_LM_BORROW_LINGER_ERR = -117,
        LIC_LM_NOTRLSUPPORT = -116,
        LIC_LM_PUBKEY_ERR = -115,
        LIC_LM_SIGN_REQ = -114,
        LIC_LM_FLEXLOCK2CKOUT = -113,
        LIC_LM_NODONGLEDRIVER = -112,
        LIC_LM_NORESLINK = -111,
        LIC_LM_NODONGLE = -110,
        LIC_LM_NOBORROWMETER = -109,
        LIC_LM_BORROW_METEREMPTY = -108,
        LIC_LM_NOBORROWCOMP = -107,
        LIC_LM_SERVER_MAXED_OUT = -106,
        LIC_LM_UNBORROWED_ALREADY = -105,
        LIC_LM_BORROW_TOOLONG = -104,
        LIC_LM_TSOK_ERR = -103,
        LIC_LM_BORROW_ERROR = -102,
        LIC_LM_RESVFOROTHERS = -101,
        LIC_LM_REMOVE_LINGER = -100,
        LIC_LM_BADDECFILE = -99,
        LIC_LM_CANT_DECIMAL = -98,
        LIC_LM_VENDOR_DOWN = -97,
        LIC_LM_HOSTDOWN = -96,
        LIC_LM_NOT_THIS_HOST = -95,
        LIC_LM_LGEN_VER = -94,
        LIC_LM_POOL = -93,
        LIC_LM_SERVER_REMOVED = -92,
        LIC_LM_DEFAULT_SEEDS = -91,
        LIC_LM_FUTURE_FILE = -90,
        LIC_LM_PLATNOTLIC = -89,
        LIC_LM_BADSYSDATE = -88,
        LIC_LM_MAXLIMIT = -87,
        LIC_LM_OBJECTUSED = -86,
        LIC_LM_NOSERVCAP = -85,
        LIC_LM_USERBASED = -84,
        LIC_LM_SERVOLDVER = -83,
        LIC_LM_BADPKG = -82,
        LIC_LM_NOFILEVSEND = -81,
        LIC_LM_NODATAFILE = -80,
        LIC_LM_NOFILEOPS = -79,
        LIC_LM_NOADMINAPI = -78,
        LIC_LM_BAD_VERSION = -77,
        LIC_LM_INTERNAL_ERROR = -76,
        LIC_LM_VMS_SETIMR_FAILED = -75,
        LIC_LM_ENDPATH = -74,
        LIC_LOCALFILTER = -73,
        LIC_OLDVENDORDATA = -72,
        LIC_BAD_TZ = -71,
        LIC_LM_BORROWLOCKED = -70,
        LIC_LM_NOTONSERVER = -69,
        LIC_NOBORROWSUPP = -68,
        LIC_NONETOBORROW = -67,
        LIC_LIBRARYMISMATCH = -66,
        LIC_BADVENDORDATA = -65,
        LIC_REMOVETOOSOON = -64,
        LIC_NOTLICADMIN = -63,
        LIC_NONETWORK = -62,
        LIC_SERVNOREADLIC = -61,
        LIC_SERVBADCHECKSUM = -60,
        LIC_BADCHECKSUM = -59,
        LIC_SETSOCKFAIL = -58,
        LIC_SOCKETFAIL = -57,
        LIC_CANTCOMPUTEFEATSET = -56,
        LIC_BADFEATSET = -55,
        LIC_NOFEATSET = -54,
        LIC_CHECKOUTFILTERED = -53,
        LIC_NOSERVRESP = -52,
        LIC_NOFLEXLMINIT = -51,
        LIC_EXPIREDKEYS = -50,
        LIC_DATE_TOOBIG = -49,
        LIC_BADPLATFORM = -48,
        LIC_NOCLOCKCHECK = -47,
        LIC_DEMOKIT = -46,
        LIC_FUNCNOTAVAIL = -45,
        LIC_BADKEYDATA = -44,
        LIC_NOKEYDATA = -43,
        LIC_BADPARAM = -42,
        LIC_NEVERCHECKOUT = -41,
        LIC_CANTMALLOC = -40,
        LIC_FEATNOTINCLUDE = -39,
        LIC_FEATEXCLUDE = -38,
        LIC_BADFEATPARAM = -37,
        LIC_FEATCORRUPT = -36,
        LIC_FEATQUEUE = -35,
        LIC_CLOCKBAD = -34,
        LIC_BADHANDSHAKE = -33,
        LIC_NOSUCHATTR = -32,
        LIC_TOOEARLY = -31,
        LIC_NOREADLIC = -30,
        LIC_CANTFINDETHER = -29,
        LIC_CANTREADVMUNIX = -28,
        LIC_CANTREADKMEM = -27,
        LIC_TOOMANY = -26,
        LIC_SERVLONGGONE = -25,
        LIC_USERSQUEUED = -24,
        LIC_BUSYNEWSERV = -23,
        LIC_CHECKINBAD = -22,
        LIC_OLDVER = -21,
        LIC_SERVBUSY = -20,
        LIC_SELECTERR = -19,
        LIC_NOSERVSUPP = -18,
        LIC_CANTWRITE = -17,
        LIC_CANTREAD = -16,
        LIC_CANTCONNECT = -15,
        LIC_BADHOST = -14,
        LIC_NO_SERVER_IN_FILE = -13,
        LIC_BADCOMM = -12,
        LIC_BADDATE = -11,
        LIC_LONGGONE = -10,
        LIC_NOTTHISHOST = -9,
        LIC_BADCODE = -8,
        LIC_NOSOCKET = -7,
        LIC_NOSERVICE = -6,
        LIC_NOFEATURE = -5,
        LIC_MAXUSERS = -4,
        LIC_NOSERVER = -3,
        LIC_BADFILE = -2,
        LIC_LM_NOCONFFILE = -1
    }
}
