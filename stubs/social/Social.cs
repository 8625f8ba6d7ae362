// Stand-in for the native share plugin (namespace social): the phone's share sheet (Twitter, Facebook, the
// system's own) and its screenshot maker. It writes what it would show to the log. A share posts and succeeds
// unless Application.internetReachability is NotReachable, then it fails with a network error; either way the
// callback comes a frame later on the game's thread (EngineHost.post), as the plugin answers after the sheet
// closes. The screenshot maker writes a blank PNG of the screen's size (there is no renderer) to
// Application.persistentDataPath and reports its path a frame later. Not the plugin's code.
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace social
{
    public class Error
    {
        public enum ErrorType { UNKNOWN, NETWORK }

        readonly ErrorType type;
        internal Error(ErrorType type) { this.type = type; }
        public ErrorType Type() { return type; }
    }

    public class Success
    {
        public enum SuccessType { TWITTER, FACEBOOK, OTHER }

        readonly SuccessType type;
        internal Success(SuccessType type) { this.type = type; }
        public SuccessType Type() { return type; }
    }

    public class Result
    {
        public bool IsSucceeded { get { return Success != null; } }
        public Error Error { get; private set; }
        public Success Success { get; private set; }
        internal Result(Success success, Error error) { Success = success; Error = error; }
    }

    public static class Share
    {
        public static void Twitter(string imagePath, string text, Action<Result> callback)
        {
            post("Twitter", Success.SuccessType.TWITTER, imagePath, text, callback);
        }

        public static void Facebook(string imagePath, string text, Action<Result> callback)
        {
            post("Facebook", Success.SuccessType.FACEBOOK, imagePath, text, callback);
        }

        /// <summary>The system's share sheet.</summary>
        public static void Global(string imagePath, string text, Action<Result> callback)
        {
            post("share sheet", Success.SuccessType.OTHER, imagePath, text, callback);
        }

        static void post(string where, Success.SuccessType type, string imagePath, string text, Action<Result> callback)
        {
            string image = string.IsNullOrEmpty(imagePath) ? "none"
                : imagePath + (File.Exists(imagePath) ? "" : " (missing: text only)");
            EngineHost.log("share: " + where + ": text \"" + (text ?? "").Replace("\n", "\\n") + "\", image " + image);
            Result result;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                EngineHost.log("share: " + where + ": not posted: no network");
                result = new Result(null, new Error(Error.ErrorType.NETWORK));
            }
            else
            {
                EngineHost.log("share: " + where + ": posted");
                result = new Result(new Success(type), null);
            }
            if (callback != null) EngineHost.post(() => callback(result));
        }
    }

    public class ScreenshotMaker
    {
        /// <summary>Raised with the saved picture's path, or null if it could not be saved.</summary>
        public event Action<string> OnSaveScreenShot;

        ScreenshotMaker() { }

        public static ScreenshotMaker Create() { return new ScreenshotMaker(); }

        /// <summary>Takes the screen at the end of the frame and saves it.</summary>
        public void GetScreenshot()
        {
            EngineHost.post(() =>
            {
                string path = null;
                try
                {
                    path = Path.Combine(Application.persistentDataPath, "screenshot.png");
                    File.WriteAllBytes(path, blankPng(Math.Max(1, Screen.width), Math.Max(1, Screen.height)));
                    EngineHost.log("screenshot: " + Screen.width + "x" + Screen.height + " saved to " + path);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    EngineHost.log("screenshot: not saved: " + e.Message);
                    path = null;
                }
                OnSaveScreenShot?.Invoke(path);
            });
        }

        /// <summary>A white RGB picture: there is no renderer to read pixels from.</summary>
        static byte[] blankPng(int width, int height)
        {
            var raw = new byte[(1 + width * 3) * height];
            for (int y = 0; y < height; y++)
            {
                int row = y * (1 + width * 3);
                raw[row] = 0; // filter: none
                for (int i = 1; i <= width * 3; i++) raw[row + i] = 255;
            }
            byte[] pixels;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
                pixels = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new byte[13];
                bigEndian(header, 0, (uint)width);
                bigEndian(header, 4, (uint)height);
                header[8] = 8;  // bits per channel
                header[9] = 2;  // RGB
                chunk(png, "IHDR", header);
                chunk(png, "IDAT", pixels);
                chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            bigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            var crc = new byte[4];
            bigEndian(crc, 0, crc32(body));
            s.Write(crc, 0, 4);
        }

        static void bigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint crc32(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xFFFFFFFF;
        }
    }
}
