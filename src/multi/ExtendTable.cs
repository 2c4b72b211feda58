/*
 * Loads CSV master data into lists of typed records. A concrete table's Load passes its file name
 * and download type to MasterTable.Load, which gets the text either through DLManager's
 * cache-or-download coroutine or from a local CSV. It splits the text into lines, takes the first
 * as header and turns each remaining row into a dictionary from header name to cell.
 * MasterBase.Load then copies each cell by reflection into the record property named like its
 * column, parsing int and double columns, and All stays null until a Load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using torretroLib;
using DLFileType = multi.DLManager.DLFileType;
using UnityEngine;

namespace multi
{

    /// <summary>
    /// 背景情報
    /// </summary>
    public class BackgroundTable : MasterTable<BackgroundMaster>
    {
        public BackgroundTable()
        {
        }

        //CSVファイル名
        static readonly string FilePath = "backgroundTable";

        /// <summary>
        /// Must be started as a coroutine on a MonoBehaviour; the nested StartCoroutine keeps this
        /// enumerator suspended until the CSV is parsed.
        /// </summary>
        public IEnumerator Load(MonoBehaviour i_mono)
        {
            yield return i_mono.StartCoroutine(this.Load(FilePath, i_mono, DLFileType.Manifest));
        }
    }

    /// <summary>
    /// 背景マスタ
    /// </summary>
    public class BackgroundMaster : MasterBase
    {
        public BackgroundMaster()
        {
        }

        /// <summary>ID</summary>
        public int Id       { get; private set; }    
        /// <summary>朝背景ファイル</summary>
        public string Morning_file        { get; private set; }    
        /// <summary>夕方背景ファイル</summary>
        public string Evening_file      { get; private set; }    
        /// <summary>夜背景ファイル</summary>
        public string Night_file      { get; private set; }    
        /// <summary>深夜背景ファイル</summary>
        public string Midnight_file     { get; private set; }
        /// <summary>名称（日本語）</summary>
        public string Jpn_name { get; private set; }
        /// <summary>ミニ背景ファイル</summary>
        public string Mini_name { get; private set; }
        /// <summary>サンプル画像ファイル</summary>
        public string Sample_name { get; private set; }
    }

    /// <summary>
    /// マスター情報のCSVを管理するスレスのテンプレート
    /// </summary>
    public class MasterTable<T> where T : MasterBase, new()
    {
        /// <summary>
        /// Null until Load runs; each Load replaces it with a fresh list, so rows never accumulate
        /// across calls.
        /// </summary>
        protected List<T> masters;

        public MasterTable()
        {

        }
        
        // --------------------------------------------------------------------
        #region properties
        // --------------------------------------------------------------------
        
        /// <summary>マスター一覧を返す</summary>
        public List<T> All
        {
            // Returns the live list, not a copy, and null before the first Load.
            get { return this.masters; }
        }
        
        // --------------------------------------------------------------------
        #endregion properties
        // --------------------------------------------------------------------
        
        // --------------------------------------------------------------------
        #region methods
        // --------------------------------------------------------------------
        
        protected IEnumerator Load(string filePath, MonoBehaviour i_mono, DLFileType type, bool isLocal = false)
        {

            // 読込んだCSVファイルを入れる変数
            string text = string.Empty;

            // Only UpdateFileTable can pass true here; the other tables in this code call with the
            // default false and take the download path.
            if (!isLocal)
            {
                Debug.Log("MasterTable_filePath : " + filePath);

                // ファイルの絶対パスを調べる
                var manifestCoroutine = DLManager.Instance.LoadCacheOrDownLoad(filePath, type);

                // callback を null と指定しているため、コールチンの終了を待つ。
                yield return i_mono.StartCoroutine(manifestCoroutine);


                // After the inner coroutine ends, Current holds its last yielded value, which is
                // taken as the whole CSV text.
                text = (string)manifestCoroutine.Current;
                Debug.Log("MasterText : " + text);
            }
            else
            {
                Debug.Log("isLocal : " + filePath);
                // CSVファイルから読み込む
                text = torretroLib.SingletonMonoBehaviour<DLManager>.Instance.LoadCSV(filePath);
            }


            // Carriage returns are dropped and one newline appended, so Id,Path CR LF 1,a becomes
            // the lines "Id,Path", "1,a" and an empty last line that ParseLine skips.
            text = text.Trim().Replace("\r", string.Empty) + "\n";
            // 行ごとのリストに変換
            List<string> lines = text.Split('\n').ToList();

            //ヘッダー情報解析
            var headerElements = lines[0].Split(',');
            // Header cells are not trimmed, so each must spell a property name exactly.
            lines.RemoveAt(0);

            // 読込んだCSVファイルから行ごとに処理してListに追加していく。
            masters = new List<T>();
            foreach (var line in lines)
            {
                ParseLine(line, headerElements);
            }
        }

        /// <summary>
        /// 行ごとに解析していくメソッド
        /// </summary>
        /// <param name="line">1行のデータ</param>
        /// <param name="headerElements">ヘッダー情報</param>
        private void ParseLine(string line, string[] headerElements)
        {
            // Plain comma split with no quoting: a comma inside a value adds a column and the row
            // is dropped below.
            var elements = line.Split(',');

            //改行文字コード対策
            if (elements.Length == 1) return;

            // Empty lines split into one element and return silently above; a one-column table
            // would lose every row the same way.
            if (elements.Length != headerElements.Length)
            {
                Debug.LogWarning(string.Format("can't load: {0}", line));
                return;
            }

            var paramDictionary = new Dictionary<string, string>();
            for (int i = 0; i < elements.Length; i++)
            {
                // Dictionary.Add throws if the header repeats a column name.
                paramDictionary.Add(headerElements[i], elements[i]);
            }

            //パラメータが1つずつ取得できているので、Masterデータクラスと
            //CSVのヘッダーの比較とその変数格納用メソッドを呼び出す
            var master = new T();
            master.Load(paramDictionary);

            // Rows keep file order.
            this.masters.Add(master);
            
        }
        #endregion methods
    }
    

    /// <summary>
    /// CSVファイルを読み込むクラスのベース
    /// </summary>
    public class MasterBase
    {
        public MasterBase()
        {

        }

        //一行ずつ値のデータを取得してプロパティに入れるメソッド
        public void Load(Dictionary<string, string> param)
        {
            // CSVのデータ構造の各パラメータを変数格納用メソッドに渡す
            foreach (var key in param.Keys) {
                // Assignment follows dictionary key order, which does not matter since each key
                // sets its own property.
                this.SetField(key, param[key]);
            }
        }
        
        /// <summary>
        /// 変数にパラメーターを格納していくメソッド
        /// </summary>
        /// <param name="key">CSVのヘッダー項目</param>
        /// <param name="value">値</param>
        void SetField(string key, string value)
        {
            // CSVのヘッダー項目の各パラメータとMasterデータクラスのプロパティを比較して一致しているものに
            // 値を入れる
            PropertyInfo propertyInfo =
                this.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
            
            // A column with no matching property leaves propertyInfo null and this access throws;
            // properties of types other than int, string and double are left at their defaults.
            if (propertyInfo.PropertyType == typeof(int))
            {
                // int.Parse throws on an empty or non-numeric cell, which ends the whole Load
                // coroutine.
                propertyInfo.SetValue(this, int.Parse(value), null);
            }
            else if (propertyInfo.PropertyType == typeof(string))
            {
                propertyInfo.SetValue(this, value, null);
            }
            else if (propertyInfo.PropertyType == typeof(double))
            {
                // double.Parse uses the current culture, so the decimal separator depends on
                // device settings.
                propertyInfo.SetValue(this, double.Parse(value), null);
            }
        }
    }

    /// <summary>
    /// ScenarioFileDataコンテナクラス
    /// </summary>
    public class ScenarioTable : MasterTable<ScenarioFileData>
    {
        //共通設定を読み込む
        private string filePath = string.Empty;
        public ScenarioTable(string name)
        {
            // The name given here is the file requested, with ScenarioFile as the download type.
            filePath = name;
        }

        public IEnumerator Load(MonoBehaviour i_mono)
        {
            yield return i_mono.StartCoroutine(this.Load(filePath, i_mono, DLFileType.ScenarioFile));
        }

    }

    /// <summary>
    /// シナリオファイル情報
    /// </summary>
    public class ScenarioFileData : MasterBase
    {
        public ScenarioFileData()
        {
        }
        /// <summary>
        /// Filled from the CSV column named exactly ID, while BackgroundMaster uses Id, so headers
        /// differ between tables.
        /// </summary>
        public int ID { get; private set; }

        public string Path { get; private set; }

    }

    /// <summary>
    /// 枠無しストック情報
    /// </summary>
    public class StockDataTable : MasterTable<StockDataMaster>
    {
        public StockDataTable()
        {
        }

        //CSVファイル名
        static readonly string FilePath = "stockDataTable";

        public IEnumerator Load(MonoBehaviour i_mono)
        {
            yield return i_mono.StartCoroutine(this.Load(FilePath, i_mono, DLFileType.Manifest));
        }
    }

    /// <summary>
    /// 枠無しストックデータ
    /// </summary>
    public class StockDataMaster : MasterBase
    {
        public StockDataMaster()
        {
        }
        
        /// <summary>
        /// NameDataフォルダ内のファイル名に対応するフォルダの名称、対応する枚数もこちらにリンクさせます。
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Needs an integer cell, as SetField parses int properties with int.Parse.
        /// </summary>
        public int StockCount { get; private set; }
    }

    /// <summary>
    /// UpdateFileDataコンテナクラス
    /// </summary>
    public class UpdateFileTable : MasterTable<UpdateFileData>
    {
        //共通設定を読み込む
        private string filePath;
        /// <summary>
        /// False selects the download path; only the two-argument constructor changes it.
        /// </summary>
        private bool isLocal = false;

        /// <summary>
        /// ローカルから読み込む場合はコンストラクタにて変数をtrueにする
        /// UpdateFileTable table = new UpdateFileTable(masterName, true);
        /// </summary>
        public UpdateFileTable(string name, bool isLocal)
        {
            filePath = name;
            this.isLocal = isLocal;
        }

        /// <summary>
        /// updateCheck.csv を読む時はこっちを使う
        /// </summary>
        /// <param name="name"></param>
        public UpdateFileTable(string name)
        {
            // Leaves isLocal false, so the file is fetched through DLManager's cache-or-download
            // path with the UpdateFile type.
            filePath = name;
        }

        public IEnumerator Load(MonoBehaviour i_mono)
        {
            yield return i_mono.StartCoroutine(this.Load(filePath, i_mono, DLFileType.UpdateFile, isLocal));
        }
    }

    /// <summary>
    /// 更新ファイル情報
    /// </summary>
    public class UpdateFileData : MasterBase
    {
        public UpdateFileData()
        {
        }

        /// <summary>ファイル名</summary>
        public string FileName { get; private set; }

        /// <summary>フォルダ</summary>
        public string Path { get; private set; }

        /// <summary>バージョン</summary>
        public int Version { get; private set; }

        /// <summary>タイプ</summary>
        public string Type { get; private set; }

        /// <summary>削除フラグ</summary>
        public string DeleteFlag { get; private set; }
    }
}
