// Stand-in for the engine's device and OS bridges: SystemInfo (this machine, answered as a desktop
// with no phone sensors), QualitySettings (the project's quality levels), Handheld (the activity
// indicator), the Java bridge AndroidJavaObject/Class/Proxy (answering as a device with no Java
// classes installed: calls do nothing and return default values), and UnityEngine.Profiling.Profiler
// (this process's memory) and the UnityEngine.Assertions namespace the scripts import.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UnityEngine.Assertions
{
    // The scripts import this namespace and call nothing in it; a namespace needs a type to be seen from another assembly.
    public static class Assert { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        static readonly Stack<string> samples = new Stack<string>();
        public static void BeginSample(string name) { samples.Push(name); }
        public static void EndSample() { if (samples.Count > 0) samples.Pop(); }

        public static uint GetTotalAllocatedMemory() { return Clamp(Environment.WorkingSet); }
        public static uint GetTotalReservedMemory() { using (Process p = Process.GetCurrentProcess()) return Clamp(Math.Max(p.PrivateMemorySize64, Environment.WorkingSet)); }
        public static uint GetTotalUnusedReservedMemory() { return GetTotalReservedMemory() - Math.Min(GetTotalReservedMemory(), GetTotalAllocatedMemory()); }
        public static uint GetMonoHeapSize() { return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes); }
        public static uint GetMonoUsedSize() { return Clamp(GC.GetTotalMemory(false)); }
        static uint Clamp(long bytes) { return (uint)Math.Min(Math.Max(bytes, 0L), uint.MaxValue); }
    }
}

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
    public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        // Nothing is drawn: the graphics device is the engine's null device.
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static int maxTextureSize { get { return 16384; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static int supportedRenderTargetCount { get { return 8; } }
        public static int supportsStencil { get { return 1; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsRenderToCubemap { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supports3DTextures { get { return true; } }
        public static bool supportsComputeShaders { get { return true; } }
        public static bool supportsInstancing { get { return true; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return false; } }

        /// <summary>A desktop GPU takes the DXT and uncompressed formats, not the phone-only ATC/PVRTC/ETC ones.</summary>
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return format != TextureFormat.ATC_RGBA8 && format != TextureFormat.PVRTC_RGBA4 && format != TextureFormat.ETC_RGB4;
        }
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Worst", "Low_NoShadow", "Low_Shadow", "Medium_NoShadow", "Medium_Shadow", "High_NoShadow", "High_Shadow" };
        static int level = 4;

        /// <summary>The project's quality levels, in order.</summary>
        public static string[] names { get { return (string[])levelNames.Clone(); } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levelNames.Length - 1); }
        public static float shadowDistance { get; set; } = 40f;
    }

    public static class Handheld
    {
        static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;
        /// <summary>Whether the activity indicator is showing (it shows only with a style set).</summary>
        public static bool ActivityIndicatorShown { get; private set; }
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { style = s; }
        public static void StartActivityIndicator() { ActivityIndicatorShown = style != AndroidActivityIndicatorStyle.DontShow; }
        public static void StopActivityIndicator() { ActivityIndicatorShown = false; }
    }

    /// <summary>A Java object; on this machine no Java class is installed, so every call returns the default value.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        protected string ClassName { get; private set; }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>A C# implementation of a Java interface; Java calls its Invoke by method name.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }
        public virtual AndroidJavaObject Invoke(string methodName, object[] args) { return null; }
    }
}
