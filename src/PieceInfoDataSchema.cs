/*
 * Builds a fixed-size table of piece definitions from the JSON resource stage/pieceInfo, packs it
 * into one marshaled byte block with an eight-value check code, and reads such a block back into
 * info. SaveData parses the JSON into 500 slot records and wraps them in _pieceInfoData, whose
 * constructor computes the checker. It then marshals the data to bytes and hands them to
 * readPieceInfo on the static instance, so Awake must have run first. LoadData passes bytes from a
 * cache file down the same read path. A missing file or a too-short block sets TestSave, and the
 * next Update rebuilds the table from JSON.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.IO;
using SimpleJSON;
using System;

public class PieceInfoDataSchema : MonoBehaviour
{
    /// <summary>
    /// Number of slots SaveData fills; it equals the SizeConst of 500 on the marshaled pieceInfo
    /// array, so the table matches the fixed block.
    /// </summary>
    public const int pInfoSize = 500;
    public static PieceInfoDataSchema instance;
    public PieceInfoDataSchema._pieceInfoData info;

    /// <summary>
    /// Works as a request flag: when it is set from the Inspector or by the load paths below, the
    /// next Update clears it and runs SaveData once.
    /// </summary>
    public bool TestSave;
    /// <summary>
    /// Set only by a readPieceInfo call that gets enough bytes; nothing here resets it.
    /// </summary>
    public bool aru = false;

    // Update is called once per frame
    void Update()
    {
        if (TestSave)
        {
            TestSave = false;
            SaveData();
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Copies the struct into unmanaged memory in its fixed marshaled layout and then into a byte
    /// array of the same size. It frees the buffer and feeds the bytes straight to readPieceInfo,
    /// so a rebuild goes through the same path as a file load.
    /// </summary>
    private static void saveStageData(PieceInfoDataSchema._pieceInfoData ins)
    {
        int structSize = Marshal.SizeOf(ins);
        byte[] arr = new byte[structSize];
        IntPtr ptr = Marshal.AllocHGlobal(structSize);
        Marshal.StructureToPtr(ins, ptr, false);
        Marshal.Copy(ptr, arr, 0, structSize);
        Marshal.FreeHGlobal(ptr);

        instance.readPieceInfo(arr);
    }

    public void readPieceInfo(byte[] ins)
    {
        info = new PieceInfoDataSchema._pieceInfoData();

        // Marshal.SizeOf takes the size from the SizeConst attributes, so it is the full fixed
        // layout even though the new struct's arrays are null.
        int size = Marshal.SizeOf(info);

        // info was already replaced above, so a shorter input, an empty file included, leaves a
        // default struct and asks for a rebuild; longer input is accepted and its extra bytes are
        // ignored.
        if (size > ins.Length)
        {
            Debug.LogError("Size error, Recreating PieceInfo");
            TestSave = true;

            return;
        }
        IntPtr pnt = Marshal.AllocHGlobal(size);

        Marshal.Copy(ins, 0, pnt, size);
        info = (PieceInfoDataSchema._pieceInfoData)Marshal.PtrToStructure(pnt, info.GetType());
        Marshal.FreeHGlobal(pnt);
        aru = true;

        // Reports whether the stored checker matches one recomputed from the loaded records.
        Debug.LogError(" Loaded pieceInfo: is safe? : + " + info.isSafe());
    }

    public void LoadData()
    {
        string filePath = Application.temporaryCachePath + "/pieceinfow.ssk";

        if (File.Exists(filePath))
        {
            byte[] arr;

            arr = File.ReadAllBytes(filePath);
            readPieceInfo(arr);
        }
        else
        {
            Debug.LogError("PieceFactroy : LoadFailed - from Resources");
            instance.TestSave = true;
        }
    }

    public bool CheckFile()
    {
        string filePath = Application.temporaryCachePath + "/pieceinfow.ssk";
        if (File.Exists(filePath))
            return true;
        else
            return false;
    }

    public void DeleteData()
    {
        Debug.LogError("DeleteData");
        string filePath = Application.temporaryCachePath + "/pieceinfow.ssk";

        if (File.Exists(filePath))
        {
            System.IO.File.Delete(filePath);
            RefreshEditorProjectWindow();

            Debug.LogError("PieceInfo : DeleteData - Success");
        }
    }

    private void RefreshEditorProjectWindow()
    {
    }

    public void SaveData()
    {
        // Every slot starts as a placeholder with -2 numbers, "-2" names and "-" images and clips.
        // Slots past the JSON entries therefore still marshal with full-length arrays.
        PieceInfoDataSchema._pieceInfo[] _infoTemp = new PieceInfoDataSchema._pieceInfo[pInfoSize];
        for (int i = 0; i < _infoTemp.Length; i++)
        {
            _infoTemp[i] = new _pieceInfo(-2, -2, "-2", "-2", -2, -2, -2, -2, -2, -2, -2, -2, -2, new int[4], new string[] { "-", "-", "-", "-", "-", "-", "-", "-", "-" }, new string[] { "-", "-", "-", "-", "-", "-" }, new int[6]);
        }

        // Loads the text asset at Resources/stage/pieceInfo; the entries are read from its
        // pieceInfo array.
        TextAsset asset = (TextAsset)Resources.Load("stage/pieceInfo", typeof(TextAsset));
        JSONNode _info = JSONNode.Parse(asset.text);

        // More entries than slots cannot fit the fixed array, so the rebuild stops here and info
        // keeps its previous contents.
        if (_info["pieceInfo"].Count > pInfoSize)
        {
            Debug.LogError("Piece Info SIZE ERROR : check pInfoSize and set it to the actual pieceInfo Length");
            return;
        }

        // Each field keeps its -2 or "-" default unless its key is present; SimpleJSON returns a
        // node equal to null for an absent key.
        for (int i = 0; i < _info["pieceInfo"].Count; i++)
        {
            int id = -2;
            int pClass = -2;
            string sName = "-2";
            string path = "-2";
            int hp = -2;
            int type = -2;
            int state = -2;
            int mov = -2;
            int drop = -2;
            int instace = -2;
            int instaRate = -2;
            int acq = -2;
            int limit = -2;
            int[] target = new int[4];
            string[] image = new string[9] { "-", "-", "-", "-", "-", "-", "-", "-", "-" };
            string[] clip = new string[6] { "-", "-", "-", "-", "-", "-" };
            int[] particle = new int[6];

            // A null entry leaves the placeholder in its slot.
            if (_info["pieceInfo"][i] != null)
            {
                if (_info["pieceInfo"][i]["id"] != null)
                {
                    id = _info["pieceInfo"][i]["id"].AsInt;
                }

                if (_info["pieceInfo"][i]["class"] != null)
                {
                    pClass = _info["pieceInfo"][i]["class"].AsInt;
                }

                if (_info["pieceInfo"][i]["systemName"] != null)
                {
                    sName = (string)_info["pieceInfo"][i]["systemName"];
                }

                if (_info["pieceInfo"][i]["path"] != null)
                {
                    path = (string)_info["pieceInfo"][i]["path"];
                }

                if (_info["pieceInfo"][i]["hp"] != null)
                {
                    hp = _info["pieceInfo"][i]["hp"].AsInt;
                }


                if (_info["pieceInfo"][i]["type"] != null)
                {
                    type = _info["pieceInfo"][i]["type"].AsInt;
                }


                if (_info["pieceInfo"][i]["state"] != null)
                {
                    state = _info["pieceInfo"][i]["state"].AsInt;
                }

                if (_info["pieceInfo"][i]["move"] != null)
                {
                    mov = _info["pieceInfo"][i]["move"].AsInt;
                }

                if (_info["pieceInfo"][i]["drop"] != null)
                {
                    drop = _info["pieceInfo"][i]["drop"].AsInt;
                }

                if (_info["pieceInfo"][i]["instance"] != null)
                {
                    instace = _info["pieceInfo"][i]["instance"].AsInt;
                }

                if (_info["pieceInfo"][i]["instaRate"] != null)
                {
                    instaRate = _info["pieceInfo"][i]["instaRate"].AsInt;
                }

                if (_info["pieceInfo"][i]["acquisition"] != null)
                {
                    acq = _info["pieceInfo"][i]["acquisition"].AsInt;
                }

                if (_info["pieceInfo"][i]["limit"] != null)
                {
                    limit = _info["pieceInfo"][i]["limit"].AsInt;
                }

                if (_info["pieceInfo"][i]["target"] != null)
                {
                    // JSON values are copied by index into the four-element array; positions past
                    // the JSON length stay 0. The image, clip and part arrays are filled the same
                    // way.
                    for (int tg = 0; tg < _info["pieceInfo"][i]["target"].Count; tg++)
                    {
                        target[tg] = _info["pieceInfo"][i]["target"][tg].AsInt;
                    }
                }

                if (_info["pieceInfo"][i]["image"] != null)
                {
                    for (int img = 0; img < _info["pieceInfo"][i]["image"].Count; img++)
                    {
                        // Empty strings are skipped, so those positions keep "-".
                        if ((string)_info["pieceInfo"][i]["image"][img] != String.Empty)
                        {
                            image[img] = (string)_info["pieceInfo"][i]["image"][img];
                        }
                    }
                }

                if (_info["pieceInfo"][i]["clip"] != null)
                {
                    for (int from = 0; from < _info["pieceInfo"][i]["clip"].Count; from++)
                    {
                        if ((string)_info["pieceInfo"][i]["clip"][from] != String.Empty)
                        {
                            clip[from] = (string)_info["pieceInfo"][i]["clip"][from];
                        }
                    }
                }

                if (_info["pieceInfo"][i]["part"] != null)
                {
                    for (int pt = 0; pt < _info["pieceInfo"][i]["part"].Count; pt++)
                    {
                        particle[pt] = _info["pieceInfo"][i]["part"][pt].AsInt;
                    }
                }

                // The record goes to slot i, its position in the JSON, not to a slot chosen by its
                // id.
                _infoTemp[i] = new _pieceInfo(id, pClass, sName, path, hp, type, state, mov, drop, instace, instaRate, acq, limit, target, image, clip, particle);
            }
        }

        // The constructor computes the checker over all 500 slots, placeholders included.
        _pieceInfoData tempp = new _pieceInfoData(_infoTemp);
        saveStageData(tempp);
    }

    [System.Serializable]
    public struct _images
    {
        /// <summary>
        /// Marshaled inline as a fixed 21-character buffer; ByValTStr keeps at most 20 characters
        /// plus the terminator, so longer names come back cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        string image;

        public _images(string img)
        {
            image = img;
        }

        public string Image { get { return image; } }

    }

    [System.Serializable]
    public struct _clips
    {
        /// <summary>
        /// Same inline scheme with 35 characters, so at most 34 survive the round trip.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 35)]
        string clip;

        public _clips(string img)
        {
            clip = img;
        }

        public string Clip { get { return clip; } }

    }
    [System.Serializable]
    public struct _pieceInfo
    {
        private int id;
        private int pClass;

        /// <summary>
        /// Inline buffers of 25 and 120 characters keep at most 24 and 119 characters of the name
        /// and path.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        private string systemName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 120)]
        private string path;

        private int hp;
        private int type;
        private int state;
        private int move;
        private int drop;
        private int acquisition;
        private int limit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        private _images[] image;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        private _clips[] clip;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        private int[] particle;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private int[] target;

        /// <summary>
        /// Copies exactly 4 targets, 9 images, 6 clips and 6 particle values, so each array passed
        /// in must be at least that long.
        /// </summary>
        public _pieceInfo(int pid, int pc, string sn, string pt, int hpp, int tp, int st, int mv, int dp, int ist, int istr, int aq, int lm, int[] tg, string[] im, string[] cl, int[] pa)
        {
            id = pid;
            pClass = pc;
            systemName = sn;
            path = pt;
            hp = hpp;
            type = tp;
            state = st;
            move = mv;
            drop = dp;
            acquisition = aq;
            limit = lm;

            target = new int[4];
            for (int i = 0; i < target.Length; i++)
            {
                target[i] = tg[i];
            }

            image = new _images[9];
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = new _images(im[i]);
            }

            clip = new _clips[6];
            for (int i = 0; i < clip.Length; i++)
            {
                clip[i] = new _clips(cl[i]);
            }

            particle = new int[6];
            for (int i = 0; i < particle.Length; i++)
            {
                particle[i] = pa[i];
            }
        }

        public int Id { get { return id; } }

        public int Class { get { return pClass; } }

        public string SystemName { get { return systemName; } }

        public string Path { get { return path; } }

        public int Hp { get { return hp; } }

        public int Type { get { return type; } }

        public int State { get { return state; } }

        public int Move { get { return move; } }

        public int Drop { get { return drop; } }

        public int Acquisition { get { return acquisition; } }

        public int Limit { get { return limit; } }

        public _images[] Image { get { return image; } }

        public _clips[] Clip { get { return clip; } }

        public int[] Particle { get { return particle; } }

        public int[] Target { get { return target; } }
    }

    [System.Serializable]
    public struct _pieceInfoData
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        private int[] checker;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 500)]
        private _pieceInfo[] pieceInfo;

        public _pieceInfoData(_pieceInfo[] pi)
        {
            pieceInfo = pi;

            checker = new int[8];
            checker = countValue();
        }

        public int[] Checker { get { return checker; } }

        public _pieceInfo[] PieceInfo { get { return pieceInfo; } }

        /// <summary>
        /// Folds the records into one long: idSum adds (Class+1)*Id per slot, and typeSum and
        /// stateSum add Type and State. The result is stateSum + idSum² × count − typeSum². One
        /// slot with Class 0, Id 3, Type 1, State 2 gives 2 + 9×1 − 1 = 10.
        /// </summary>
        private int[] countValue()
        {
            int[] checkTemp = new int[8];

            long infoLength = pieceInfo.Length;
            long idSum = 0;
            long typeSum = 0;
            long stateSum = 0;

            for (int i = 0; i < pieceInfo.Length; i++)
            {
                idSum += (long)(pieceInfo[i].Class + 1) * (long)pieceInfo[i].Id;
                typeSum += pieceInfo[i].Type;
                stateSum += pieceInfo[i].State;
            }

            long tempMod = stateSum + idSum * idSum * infoLength - typeSum * typeSum;
            long t = tempMod;

            for (int i = 0; i < 8; i++)
            {
                checkTemp[i] = 0;
            }

            // Takes base-255 digits of t, adds each plus 7−i to slot i, and writes it to slot
            // (i+5)%8 too. Once t drops below 255 it is used whole and set to 0, so later steps
            // add only 7−i. For t = 10 the result is [21,9,7,5,3,19,7,5].
            for (int i = 0; i < 8; i++)
            {
                long curr = t % 255;

                if (t < (long)255)
                {
                    checkTemp[i] += (int)(t + 7 - i);
                    checkTemp[(i + 5) % 8] += (int)(t + 7 - i);
                    t = 0;
                }
                else
                {
                    checkTemp[i] += (int)(curr + 7 - i);
                    checkTemp[(i + 5) % 8] = (int)(curr + 7 - i);
                }

                t /= 255;
            }

            return checkTemp;
        }

        /// <summary>
        /// Recomputes from the current records and returns false at the first of the eight values
        /// that differs from checker.
        /// </summary>
        public bool isSafe()
        {
            int[] temp = new int[8];
            temp = countValue();

            for (int i = 0; i < 8; i++)
            {
                if (temp[i] != checker[i])
                    return false;
            }

            return true;
        }
    }
}
