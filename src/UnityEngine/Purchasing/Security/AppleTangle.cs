using System;

namespace UnityEngine.Purchasing.Security {
    public class AppleTangle {
        /// <summary>
        /// Decoded from Base64 once, at type initialisation, and the one array is shared by all
        /// calls, so anything that changed its contents would change later results.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("d347UnV4NSo9Kz8dGE4fEAgGWmuOhWEXv1yQQM8NLCjQ3xRW1Q9yykK8HhJnDFtNCgVvyKyQOCBcuM50lGiae90AQBI0ianjX1PreyOFDu4UhiboMFIzAdPl1a6iFcJFB83QJml6eG9yeH47aG96b352fnVvaDUr23gobOwhHDdN8MEUOhXBoWgCVK4tglc2Y6z2l4DH6GyA6W3JbCtU2hNFK5kaCh0YTgY7H5kaEyuZGh8rDSsPHRhOHxgIFlpra3d+O0l0dG+l72iA9cl/FNBiVC/DuSXiY+Rw0xMwHRoeHhwZGg0Fc29va2ghNDRsBIrABVxL8B72RWKfNvAtuUxXTvcmPXw7kShx7BaZ1MXwuDTiSHFAfztYWiuZGjkrFh0SMZ1TnewWGhoadX87eHR1f3JvcnR1aDt0fTtuaH4WHRIxnVOd7BYaGh4eGxiZGhobRx0rFB0YTgYIGhrkHx4rGBoa5CsGcn1yeHpvcnR1O1pub3N0aXJvYio7enV/O3h+aW9yfXJ4em9ydHU7ayuZH6ArmRi4uxgZGhkZGhkrFh0SHx0IGU5IKggrCh0YTh8RCBFaa2tJfndyenV4fjt0dTtvc3JoO3h+aS4pKi8rKC1BDBYoLispKyIpKi8rP/nwyqxrxBRe+jzR6nZj9vyuDAxvcn1yeHpvfjt5Yjt6dWI7a3ppb1LDbYQoD366bI/SNhkYGhsauJkaHPdmIpiQSDvII9+qpIFUEXDkMOcEnpieAIImXCzpsoBblTfPqosJw2t3fjtJdHRvO1haKwUMFistKy8pMZ1TnewWGhoeHhsreSoQKxIdGE5/LjgOUA5CBqiP7O2HhdRLodpDSx0YTgYVHw0fDzDLclyPbRLl73CWriG27xQVG4kQqjoNNW/OJxbAeQ15d347aG96dX96aX87b35pdmg7emxsNXpra3d+NXh0djR6a2t3fnh6O3R9O29zfjtvc351O3pra3dyeHqbDzDLclyPbRLl73CWNVu97FxWZGt3fjtYfmlvcn1yeHpvcnR1O1puKwodGE4fEQgRWmtrd347UnV4NSpiO3poaG52fmg7enh4fmtvenV4fpkaGx0SMZ1Tnex4fx4aK5rpKzEdYSuZGm0rFR0YTgYUGhrkHx8YGRooLUEreSoQKxIdGE4fHQgZTkgqCKorQ/dBHymXc6iUBsV+aOR8RX6nkAKSxeJQd+4csDkrGfMDJeNLEsg9Kz8dGE4fEAgGWmtrd347WH5pb9ICae5GFc5kRIDpPhihTpRWRhbqZFqzg+LK0X2HP3AKy7ig/wAx2AReZQRXcEuNWpLfb3kQC5hanCiRmjc7eH5pb3J9cnh6b347a3R3cnhifJQTrzvs0Lc3O3RrrSQaK5esWNQeGxiZGhQbK5kaERmZGhob/4qyErPHZTku0T7OwhTNcM+5PzgK7Lq3rACmiFk/CTHcFAatVodFeNNQmwxvc3Rpcm9iKg0rDx0YTh8YCBZaazVbvexcVmQTRSsEHRhOBjgfAysNNCua2B0TMB0aHh4cGRkrmq0BmqiwuGqJXEhO2rQ0Wqjj4Phr1v24V8ItZNqcTsK8gqIpWeDDzmqFZbpJS7GRzsH/58sSHCyrbm46");
        private static int[] order = new int[] { 3,18,52,55,22,46,57,48,33,12,50,35,15,56,56,43,47,29,35,45,55,52,38,48,53,39,27,51,49,57,35,55,35,48,42,36,41,41,38,43,40,42,49,48,51,47,50,47,57,57,51,52,56,54,59,56,56,57,59,59,60 };
        private static int key = 27;

        public static byte[] Data() {
            return Obfuscator.DeObfuscate(data, order, key);
        }
    }
}
