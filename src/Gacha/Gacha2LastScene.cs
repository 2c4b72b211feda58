/*
 * Builds the closing shot of the gacha draw. Start records where the character, name and rare-word
 * images were placed in the scene. Set scales and offsets their targets by how far the screen
 * aspect ratio is from 1.78, then parks the moving pieces at their off-screen start points.
 * makeLastScene then slides them in and fades the rare word up. Set has to run after Start and
 * before makeLastScene, because the destinations it computes are fields that makeLastScene reads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Gacha
{
    /// <summary>
    /// ガチャの最終演出用画像を用意する
    /// setspeed（1に近いほど画像が動く速度が速くなる）
    /// </summary>
    public class Gacha2LastScene : MonoBehaviour
    {
        Vector3 initialCharacterPos;
        Vector3 initialCharacterNamePos;
        Vector3 initialCharacterNameScale;
        Vector3 initialWordPos;
        /// <summary>
        /// Fraction of the remaining distance covered per slide step; with 0.2, each step leaves
        /// 80% of the gap.
        /// </summary>
        private float setspeed = 0.2f;
        public GameObject character;
        public GameObject charactername;
        public GameObject rareWord;
        public GameObject rareBackGround;
        public GameObject[] frame;
        public Vector3 slideinstartposition_character;
        public Vector3 slideinstartposition_charactername;
        public Vector3 slideinstartposition_flame0;
        public Vector3 slideinstartposition_flame1;
        private Vector3 characterdestination;
        private Vector3 characternamedestination;
        private Vector3 frame0destination;
        private Vector3 frame1destination;
        Vector3[] initialWordsPos = new Vector3[4];
        private float aspectRatio;

        void Awake()
        {
            // Read once on wake. The layout in Set is tuned around 1.78 (about 16:9), so the
            // difference from it drives every size and offset.
            aspectRatio = (float)Screen.width / (float)Screen.height;
        }

        void Start()
        {
            initialCharacterPos = character.transform.position;
            initialCharacterNamePos = charactername.transform.position;
            initialCharacterNameScale = charactername.transform.localScale;
            initialWordPos = rareWord.transform.position;
        }

        public void Set()
        {
            // Every term is 1 plus a factor times (aspectRatio - 1.78), so a 16:9 screen keeps
            // close to its scene layout. Example at 2.0: the difference is 0.22, the character
            // scale is 1 + 0.4 × 0.22 = 1.088, and the destination below shifts by x = 3.5 - 0.88
            // = 2.62 and y = 0.66.
            character.transform.localScale = new Vector3(1f + 0.4f * (aspectRatio - 1.78f),
                                                 1f + 0.4f * (aspectRatio - 1.78f), 0);
            characterdestination = initialCharacterPos                                    //キャラクタの最終位置
                + new Vector3(3.5f - 4f * (aspectRatio - 1.78f), 3f * (aspectRatio - 1.78f), 0);
            characternamedestination = initialCharacterNamePos                            //キャラクタ名の最終位置
                + new Vector3(7f * (aspectRatio - 1.78f), 0.1f * (aspectRatio - 1.78f), 0);
            rareWord.transform.localScale = new Vector3(1.0f + 0.6f * (aspectRatio - 1.78f),
                                                                                     1.0f + 0.6f * (aspectRatio - 1.78f), 0);
            rareWord.transform.position = initialWordPos
                + new Vector3(1.5f * (aspectRatio - 1.78f), 0f * (aspectRatio - 1.78f), 0);//レア演出画像の位置
            // The frames slide back to wherever they were placed in the scene, so their current
            // positions are taken as destinations before they are moved away.
            frame0destination = frame[0].transform.position;
            frame1destination = frame[1].transform.position;
            // Only x and y come from the inspector start points; z keeps its current value, so
            // draw depth is unchanged.
            character.transform.position = new Vector3(slideinstartposition_character.x,
                slideinstartposition_character.y,
                character.transform.position.z);                                 //キャラ画像が画面外からスライドインするようにする
            charactername.transform.position = new Vector3(slideinstartposition_charactername.x,
                slideinstartposition_charactername.y,
                charactername.transform.position.z);                             //キャラ名が画面外からスライドインするようにする
            charactername.transform.localScale = new Vector3(1.0f + 0.1f * (aspectRatio - 1.78f),
                                                                                     1.0f + 0.1f * (aspectRatio - 1.78f), 0);
            frame[0].transform.position = new Vector3(slideinstartposition_flame0.x,
               slideinstartposition_flame0.y,
                frame[0].transform.position.z);                                //フレームが画面外からスライドインするようにする
            frame[1].transform.position = new Vector3(slideinstartposition_flame1.x,
               slideinstartposition_flame1.y,
                frame[1].transform.position.z);                                //フレームが画面外からスライドインするようにする
            rareWord.SetActive(false);                                                 //レア演出画像を隠す
        }

        /// <summary>
        /// 最終演出のコルーチン実行
        /// </summary>
        public IEnumerator makeLastScene()
        {
            character.GetComponent<Image>().sprite = Gacha2LoadManager.GetCharacterImage();                       //ロードしたキャラクタ画像をセット
            charactername.GetComponent<Image>().sprite = Gacha2LoadManager.GetCharacterName();                   //ロードしたキャラクタの名前をセット
            // Waits a frame so the new sprites are in place before any movement starts.
            yield return null;

            // These coroutines run alongside this one; makeLastScene does not wait for them to
            // finish.
            StartCoroutine(slidein(character, characterdestination));
            StartCoroutine(slidein(charactername, characternamedestination));
            yield return null;

            StartCoroutine(slidein(frame[0], frame0destination));
            StartCoroutine(slidein(frame[1], frame1destination));

            // Gives the slides a one-second head start before the rare word appears.
            yield return new WaitForSeconds(1f);

            StartCoroutine(wordsappear());
            yield return null;
        }

        /// <summary>
        /// スライドインのコルーチン
        /// </summary>
        private IEnumerator slidein(GameObject obj, Vector3 des)
        {
            // Exponential ease: the position covers setspeed of the remaining gap each step, so it
            // slows as it nears des. After 100 steps at 0.2, the leftover gap is 0.8^100, well
            // under one millionth, and the loop takes at least 100 × 0.02 = 2 seconds.
            for (int i = 0; i < 100; i++)
            {
                obj.transform.position = obj.transform.position * (1f - setspeed) + des * setspeed;
                yield return new WaitForSeconds(0.02f);
            }
        }

        /// <summary>
        /// レア演出画像を表示するコルーチン
        /// </summary>
        private IEnumerator wordsappear()
        {
            Color color = new Color(1f, 1f, 1f, 0f);
            Vector3 wordSize = new Vector3();
            rareWord.SetActive(true);
            rareWord.GetComponent<Image>().color = color;                                          //透明にしておく
            // wordSize holds the scale that Set chose for this aspect ratio; the loop grows the
            // word back to it from zero.
            wordSize = rareWord.transform.localScale;
            rareWord.transform.localScale = Vector3.zero;
            // Five steps of +0.2 alpha and +wordSize/5 end at full opacity and full size, over at
            // least 0.1 seconds.
            for (int i = 0; i < 5; i++)
            {
                color.a = color.a + 0.2f;
                rareWord.GetComponent<Image>().color = color;                                      //だんだん表示する
                rareWord.transform.localScale += wordSize / 5;
                yield return new WaitForSeconds(0.02f);
            }
        }
    }
}
