/*
 * Keeps a bounded per-category record of cached downloaded files so the oldest are deleted as new
 * ones arrive. Each category has a static queue and a list file in persistentDataPath.
 * SetStockProcess must run first to build one handler per category with its limit. Init then
 * replays each list file through its handler and creates any missing ones. Add passes a new name
 * to the matching handler, which evicts the oldest entries over the limit and rewrites the list
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace multi
{
	public class FileMoveWatcher : MonoBehaviour
	{
		public enum FileType
		{
			/// <summary>
			/// The first five members line up with fileText, defaultFileCount and fileProcess,
			/// since Add indexes handlers by the enum value.
			/// </summary>
			Live2d, Card, SkillIcon, CardIcons, DialogueChara,
			GalleyStill, none
		}

		static Queue<string> live2dFiles = new Queue<string>();
		static Queue<string> card = new Queue<string>();
		static Queue<string> skillIcon = new Queue<string>();
		static Queue<string> cardIcons = new Queue<string>();
		static Queue<string> dialogueChara = new Queue<string>();

		static string cachePath = null;
		static string[] fileText = { "live2d_texture.bytes", "Card.bytes", "skill_icon.bytes", "card_icons.bytes", "dialogue_character.bytes" };
		static int[] defaultFileCount = { 30, 40, 50, 50, 60 };
		static List<Action<string[]>> fileProcess = new List<Action<string[]>>();

		public static void SetStockProcess(int[] filePath = null)
		{
			// Handlers are built once; later calls are ignored, so limits passed afterwards have
			// no effect.
			if (fileProcess.Count != 0) return;

			int[] stockCount = null;
			// With no argument the built-in limits are used, for example 30 for live2d and 60 for
			// dialogue characters. A passed array needs at least five entries, since the handlers
			// read indices 0 to 4.
			if (filePath == null)
			{
				stockCount = new int[fileText.Length];
				Debug.LogError("Nullなのでコードから数値を取得");
				for (int i = 0; i < stockCount.Length; i++)
				{
					stockCount[i] = defaultFileCount[i];
				}
			}
			else
			{
				stockCount = new int[filePath.Length];
				for (int i = 0; i < filePath.Length; i++)
				{
					stockCount[i] = filePath[i];
				}
			}

			//各ファイルの保管処理
			fileProcess.Add(name => stockProcess(name, stockCount[0], live2dFiles, fileText[0]));
			fileProcess.Add(name => stockProcess(name, stockCount[1], card, fileText[1]));
			fileProcess.Add(name => stockProcess(name, stockCount[2], skillIcon, fileText[2]));
			fileProcess.Add(name => stockProcess(name, stockCount[3], cardIcons, fileText[3]));
			fileProcess.Add(name => stockProcess(name, stockCount[4], dialogueChara, fileText[4]));
		}

		public static void Init(bool notUsualLogin)
		{
			cachePath = DLManager.PersistentPath;
			//データを取得
			AllRead();

			//保管データがnullなら作成
			List<string> delStr = new List<string>();
			for (int i = 0; i < fileText.Length; i++)
			{
				// A missing list file means that category is untracked. An empty list is created
				// and the base name is collected, for example "Card" from "Card.bytes". The names
				// go to DLManager.FileDelete unless notUsualLogin.
				if (!File.Exists(Application.persistentDataPath + "/" + fileText[i]))
				{
					FileInfo file = new FileInfo(Application.persistentDataPath + "/" + fileText[i]);
					StreamWriter writer = file.CreateText();
					writer.Close();

					string[] s = fileText[i].Split(char.Parse("."));
					delStr.Add(s[0]);
				}
			}

			//ファイルを消す
			if (!notUsualLogin) { DLManager.FileDelete(delStr); }
		}

		static void stockProcess(string[] name, int limit, Queue<string> files, string txt)
		{
			for (int i = 0; i < name.Length; i++)
			{
				// A name already queued ends the whole call at once, skipping the remaining names
				// and the list-file rewrite.
				if (files.Contains(name[i])) return;
				// At the limit the oldest name is dequeued and its file deleted before the new one
				// is queued. For example, with limit 30 and 30 queued, adding one removes the
				// first and keeps 30.
				if (files.Count >= limit)
				{
					Debug.Log(txt + "ファイルの上限数" + limit + "を超えたため、先頭要素" + files.Peek() + "を削除");
					string oldest = files.Dequeue();
					File.Delete(DLManager.CachePath + oldest);
					files.Enqueue(name[i]);
				}
				else
				{
					Debug.Log("追加");
					files.Enqueue(name[i]);
				}
			}

			// The list file is rewritten in full from the queue, oldest first, replacing its
			// previous contents.
			StreamWriter dataWriter = new StreamWriter(
				Application.persistentDataPath + "/" + txt, false);

			foreach (string s in files)
			{
				Debug.Log("追加したファイル : " + s);
				dataWriter.WriteLine(s);
			}

			dataWriter.Flush();
			dataWriter.Close();
		}

		//ファイルを追加して、保存する
		public static void Add(FileType type, string name)
		{
			if (type == FileType.none) return;
			fileProcess[(int)type](new string[] { name });
		}

		/// <summary>
		/// Returns every name from every existing list file in category order, without touching the
		/// queues.
		/// </summary>
		public static List<string> AllReadFileName()
		{
			List<string> LoadAmounts = new List<string>();

			for (int i = 0; i < fileText.Length; i++)
			{
				//i番目のファイルの有無
				if (!File.Exists(Application.persistentDataPath + "/" + fileText[i])) continue;
				FileInfo file = new FileInfo(Application.persistentDataPath + "/" + fileText[i]);
				StreamReader reader = file.OpenText();
				string line = string.Empty;
				int count = 0;
				while ((line = reader.ReadLine()) != null)
				{
					LoadAmounts.Add(line);
					count++;
				}
				reader.Close();
			}

			return LoadAmounts;
		}

		static void AllRead()
		{
			for (int i = 0; i < fileText.Length; i++)
			{
				//i番目のファイルの有無
				if (!File.Exists(Application.persistentDataPath + "/" + fileText[i])) continue;
				FileInfo file = new FileInfo(Application.persistentDataPath + "/" + fileText[i]);
				StreamReader reader = file.OpenText();
				string line = string.Empty;
				List<string> others = new List<string>();
				int count = 0;
				while ((line = reader.ReadLine()) != null)
				{
					others.Add(line);
					count++;
				}
				reader.Close();
				// Replaying the lines through the handler refills the static queue and rewrites
				// the same file. This needs SetStockProcess to have run; names already queued stop
				// the replay early.
				fileProcess[i](others.ToArray());
			}
		}

	}

}
