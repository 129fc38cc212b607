/*
 * Gates the load of the "Intro" scene behind the Android external-storage read permission. On
 * devices reporting SDK level 23 or higher, Start logs the expansion-file paths. It continues at
 * once if the OBB is readable or the permission is already held; otherwise it queues a
 * confirmation popup. Confirming shows the loading UI and requests the permission, and the result
 * either loads the scene or leads to a popup whose buttons both quit. Below level 23 the scene
 * loads straight away. ObbExtensions wraps the Java plugin and Android build information through
 * JNI, creating its Java objects lazily and caching them.
 */
using System;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using UnityEngine;
using BELMEZA;
using UnityEngine.UI;

public class GameStartup : MonoBehaviour
{
    /// <summary>
    /// The listed permission is the constant declared below; a const field can be referenced before
    /// its declaration.
    /// </summary>
    string[] permissionRequests = new string[]
    {
        kReadExternalStorage,
    };

    private const string kReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
    private const string kWriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";

    public PopupWindowUI popupUI;
    public GameObject loadingUIContainer;

    private DebugLogging logger;
    
    /// <summary>
    /// A 0.1 s timer that Start stops and Update steps every frame.
    /// </summary>
    private UTimer requestTimer = new UTimer(0.1f);

    private void Start()
    {
        requestTimer.Stop();

        logger = new DebugLogging(DebugLogging.DebugTypes.Console);

        bool required = false;

        int sdkInt = ObbExtensions.GetSDKInt();
        // API level 23 is where Android began granting dangerous permissions at runtime, so older
        // versions get no dialog.
        if(sdkInt >= 23)
        {
            required = true;
        }
        else
        {
            logger.Log(string.Format("skipping obb permissions dialog. android sdk version: {0}", sdkInt));
            required = false;
        }

        //check read access
        if(required)
        {
            DebugLogObbPaths();

            // Either check passing is enough to skip the dialog.
            bool canReadObb = ObbExtensions.CanRead() || UniAndroidPermission.IsPermitted(AndroidPermission.READ_EXTERNAL_STORAGE);

            if(canReadObb)
            {
                ContinueGame();
            }
            else
            {
                // Confirming goes to onConfirmRequest; declining goes straight to
                // onPermissionDenied.
                PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo("Enable Permissions",
                    null,
                    LocManager.Instance.Get("External Storage privileges are required for .OBB files and also for caching advertisements on the device."),
                    "OK",
                    PopupWindowContainer.PopupIDs.YesNo,
                    onConfirmRequest,
                    onPermissionDenied);

                popupUI.PopupOrQueue(info);
            }
        }

        // Kept separate from the branch above because the required path already continues or shows
        // a popup itself, and required does not change in between.
        if(!required)
        {
            ContinueGame();
        } 
    }

    void DebugLogObbPaths()
    {
        //debug log
        string pathsText = string.Empty;
        string[] paths = ObbExtensions.GetAllPaths();
        if (paths != null)
        {
            foreach (string p in paths)
            {
                // Every entry gets a trailing ", " and null entries print as "unknown", e.g. paths
                // "a" and null give "a, unknown, ".
                pathsText += (p != null ? p : "unknown") + ", ";
            }
        }
        else
        {
            pathsText = "none found";
        }

        string primary = ObbExtensions.GetPrimaryPath();

        logger.Log(string.Format("obb primary path: {0}, all paths: {1}",
            primary != null ? primary : "unknown",
            pathsText));
    }

    void onConfirmRequest()
    {
        DALSALOR.Dispatcher dispatcher = DALSALOR.Dispatcher.Instance;

        // The loading UI stays up until the scene loads or onPermissionDenied hides it.
        loadingUIContainer.SetActive(true);
        UniAndroidPermission.RequestPermission(AndroidPermission.READ_EXTERNAL_STORAGE, 
            () => { onPermissionComplete(true); },
            () => { onPermissionComplete(false); }
            );
    }

    void onPermissionDenied()
    {
        // Both buttons call Application.Quit, so refusing the permission always ends the app.
        PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo("Enable Permissions",
            null,
            "We're sorry, unfortunately you must allow permissions to continue",
            "QUIT",
            PopupWindowContainer.PopupIDs.Default,
            () =>
            {
                Application.Quit();
            },
            () =>
            {
                Application.Quit();
            });

        AnalyticsManager.SendGameAnalyticEvent("Permissions:Denied");

        popupUI.PopupOrQueue(info);

        loadingUIContainer.SetActive(false);
    }

    void onPermissionComplete(bool granted)
    {
        if(granted)
        {
            ContinueGame();
        }
        else
        {
            onPermissionDenied();
        }
    }

    void ContinueGame()
    {
        SceneManager.LoadScene("Intro");
    }

    private void Update()
    {
        requestTimer.Step(Time.deltaTime);
    }

    public class ObbExtensions
    {
        static AndroidJavaObject _extensions;
        /// <summary>
        /// Built on first access with the current activity, then reused for every plugin call.
        /// </summary>
        static AndroidJavaObject extensions
        {
            get
            {
                if (_extensions == null)
                {
                    _extensions = new AndroidJavaObject("com.unity3d.plugin.obbExtensions.Extensions",
                            activity);
                }
                return _extensions;
            }
        }

        static AndroidJavaObject _activity;
        /// <summary>
        /// Read once from UnityPlayer.currentActivity and cached.
        /// </summary>
        static AndroidJavaObject activity
        {
            get
            {
                if (_activity == null)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    _activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
                return _activity;
            }
        }

        public static int GetSDKInt()
        {
            // The using block disposes the Java class wrapper once SDK_INT has been read.
            using (AndroidJavaClass buildVersion = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return buildVersion.GetStatic<int>("SDK_INT");
            }
        }

        /// <summary>
        /// primaryOnly defaults to true and is passed unchanged to the plugin's CanReadObb.
        /// </summary>
        public static bool CanRead(bool primaryOnly = true)
        {
            return extensions.Call<bool>("CanReadObb", primaryOnly);
        }

        public static string GetPrimaryPath()
        {
            return extensions.Call<string>("GetPrimaryObbPath");
        }

        public static string[] GetAllPaths()
        {
            AndroidJavaObject paths = extensions.Call<AndroidJavaObject>("GetAllObbPaths");
            string[] allPaths = null;
            // A null Java array arrives as a zero raw pointer; the method then returns null, which
            // DebugLogObbPaths logs as "none found"; the wrapper is disposed in both cases.
            if (paths.GetRawObject() != IntPtr.Zero)
            {
                allPaths = AndroidJNIHelper.ConvertFromJNIArray<string[]>(paths.GetRawObject());
            }
            paths.Dispose();
            return allPaths;
        }

        public static void Restart()
        {
            extensions.Call("RestartApp");
        }
    }
}
