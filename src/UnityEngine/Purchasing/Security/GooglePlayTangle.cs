using System;

namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle {
        private static byte[] data = System.Convert.FromBase64String("5/Khr2G97QOEPoZMfs7lUXijKJ3hWaLRXBoGumpCHNETxDYCFd7Uf3b/+sMzr6VaCfkSFEDhwAr/EpoTGH/tW38O8T0vaFks6GvwyLEkgdYaZLqvs1RJXwgotJX/Os76e+V6YORW1fbk2dLd/lKcUiPZ1dXV0dTXqFQmcA/28+OiD4ZlE9Yd9eb0LsxW1dvU5FbV3tZW1dXUcPdlMDuLBs2D9HgSonaQVglwGF2pj/vmC3EEyW+0i8uGB1B0UETfZTqO1oazHRE/a/VqIEeuBK/XjCR4441/NBj4zkdrSydE9MjBTMxG2gbUB8FM8qL2E6110SiAEBapBkwKdFfKK6tdTZ8BgUdvDhofGB5E71TqQGcaBF002vY0ALbnKIQIn9bX1dTV");
        private static int[] order = new int[] { 2,5,8,12,6,8,13,8,13,12,10,12,12,13,14 };
        private static int key = 212;

        /// <summary>
        /// The Base64 data is decoded once at type initialisation, not on each call.
        /// </summary>
        public static byte[] Data() {
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
