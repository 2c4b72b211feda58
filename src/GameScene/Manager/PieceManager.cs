/*
 * Manages the pieces on the puzzle board: it loads and plays piece sound effects from asset
 * bundles on demand, decides whether a player's swap of two touched pieces stands, and runs the
 * drop-and-spawn cycle that refills the board. A touch becomes a GameObject through
 * pieceTouchChecker. DistanceChecker then requires both pieces to be idle and adjacent, and
 * RuleChecker either accepts the swap or animates the pair back. An accepted swap saves data,
 * processes the matches and moves the game into the DropAndSpawn state. DropPiece starts a
 * coroutine that waits, lets fixed gimmicks act, settles falling pieces, fills empty top cells and
 * then checks for remaining moves. The static action field points at the instance that last ran
 * Awake, and the static pieceMap holds every board piece under index x * width + y.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections;


using UnityEngine.SceneManagement;

using torretroLib;
using multi;

namespace GameScene.Manager
{
    public partial class PieceManager : Grid
    {
        /// <summary>
        /// Clips that loaded, keyed by the bundle file name. LoadSECo fills it and GetPieceAudio
        /// reads it.
        /// </summary>
        public Dictionary<string, AudioClip> gimClipDic = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Names whose bundle failed to load. The stored value is always 0 here, because only the
        /// key matters: its presence makes GetPieceAudio return the default sound instead of trying
        /// the disk again.
        /// </summary>
        public Dictionary<string, int> nullClipDic = new Dictionary<string, int>();
        /// <summary>
        /// One AudioSource per source name, added to the PieceAudio object by PlaySound on first
        /// use. Sounds under different names can overlap. A new clip on the same name replaces
        /// whatever that source was playing.
        /// </summary>
        public Dictionary<string, AudioSource> gimSourceDic = new Dictionary<string, AudioSource>();
        [SerializeField]
        GameObject PieceAudio;

        /// <summary>
        /// Weights for choosing what each newly spawned piece will be. spawn passes this dictionary
        /// to ProbabilityCalclator.DetermineFromDict and hands the chosen key to PieceInstantiate.
        /// </summary>
        public static Dictionary<int, int> dropPiece = new Dictionary<int, int>();
        /// <summary>
        /// Assigned in Awake. DistanceChecker and other code reach the live instance through it.
        /// </summary>
        public static PieceManager action;
        /// <summary>
        /// When true, dropAndSpawn ends at once and DropPieceW skips its immediate drop.
        /// RuleChecker sets it back to false on every accepted swap.
        /// </summary>
        public static bool StopDrop;
        /// <summary>
        /// Seconds that dropAndSpawn waits before settling pieces. DropPiece sets it, and the
        /// coroutine resets it to 0 once the wait is over.
        /// </summary>
        public float Delay;
        public float DelayNoMove;
        /// <summary>
        /// Keeps more than one drop coroutine from running at a time. It is set from the start of
        /// dropAndSpawn until just after drop(), and cleared before spawn() so that the DropPiece
        /// calls made by spawn can start the next pass.
        /// </summary>
        private bool isRun;
        /// <summary>
        /// Per-column count of pieces created in the current spawn call, used to raise each new
        /// piece's starting drop value. spawn clears it at its start.
        /// </summary>
        private int[] h = new int[height];
        private float swapSpeed = 0.18f;
        /// <summary>
        /// Set to true by DropPiece whenever it starts a drop cycle.
        /// </summary>
        public bool pieceDropRunning;
        public bool owariCheck;
        /// <summary>
        /// Holds the swapped pair only while RuleChecker calls SaveData; both slots are nulled
        /// right afterwards.
        /// </summary>
        public Piece[] ugokuPiece = new Piece[2];
        public GameObject FixCell;

        private int voiceCount;
        private int rakkaTime = 0;
        public int timeClockUp;

        public bool Kujo;
        public int[] BallPosition = new int[15];
        public int ballcount = 1;
        bool ballSearch;



        public static bool WaterOrDoro;
        public static bool WaterAru;
        public static bool DoroAru;

        public float SPEED = 0.3f;
        public float ACCELLERATION = 1.123f;
        public float LIMIT = 1.143f;
        public float DELAY = 0.42f;

        [SerializeField]

        private GameObject Donuts;
        [SerializeField]
        private GameObject Clock;
        [SerializeField]
        private GameObject Evi;
        [SerializeField]
        private GameObject Black;

        [SerializeField]
        public GameObject numberSkill;
        [SerializeField]
        public GameObject donutsMovePosition;
        [SerializeField]
        public GameObject eviPosition;

        public int DynaCountMinus;
        public static float gimSwapTime;

        public Dictionary<int, GameObject> gimParDic = new Dictionary<int, GameObject>();
        public Dictionary<int, int> nullParDic = new Dictionary<int, int>();

        private List<string> particleList = new List<string>(){
            "arrow_yokonew_par",
            "arrow_v_par1",
            "beam_down_par",
            "beam_left_par",
            "beam_right_par",
            "beam_up_par",
            "bell_par",
            "board_make_par",
            "bomb_par",
            "boss_attack_par",
            "boss_del_par",
            "chain_par",
            "change_par",
            "change_kirakira_par",
            "chimney_par",
            "cloud_par",
            "cracker_par",
            "crystal_spawn_par",
            "glass_b_par",
            "glass_cube_par",
            "glass_plate_par",
            "heart_up_par",
            "hirameki_h_par",
            "hirameki_v_par",
            "hit_par",
            "junkie_par1",
            "light_boss_par",
            "light_boss_par",
            "magma_par",
            "mud_spawn_par",
            "oil_spawn_par",
            "rainbow_spawn_par",
            "score_up_par",
            "skill_heart_par",
            "skill_ok_par",
            "skill_recast_par",
            "skill_stanby_par",
            "sleep_particle",
            "stage_open_par",
            "stone_break_par",
            "strong_hit_par",
            "tap_kirakira_par",
            "thunder_par",
            "turn_recovery_par",
            "water_spawn_par",
            "wind_par",
            "magma_del_par",
            "water_del_par",
            "clear_bonus_par",
            "piece_del_all_par",
            "bomb_del2_par",
            "big_arrow_h_par1",
            "big_arrow_v_par1",
            "heart_bomb_par",
            "tra_del_par",
            "piece_light_par",
            "boss_del_par",
            "a_bomb_par",
            "kujo_par",
            "sugano_par",
            "oil_damage_par",
            "eater_left_par",
            "eater_reborn_par",
            "sugano_par_dyna",
            "dynamite_par",
            "hanabi_hontai1_par",
            "rainbow_par1",
            "weed_par",
            "stcube_par",
            "big_bomb_par",
            "start_par02",
            "wataame_par",
            "kingyo_par",
            "shateki_par",
            "frind_maki_par",
            "milkSpawn_par",
            "milk_damage_par",
            "milk_buttle_par",
            "flame_del_par",
            "frind_imaoji_par",
            "flame_move_par",
            "gomi_imaoji_par",
            "selnorio_score",

            // build event
            "build_up_par",
            "building_par",
            "flower_0_par",
            "flower_r_par",
            "flower_w_par",
            "buil_comp_star_par",

            // horro
            "bat2_par",
            "bat1_par",
            "bone1_par",
            "bone2_par",
            "pumpkin1_par",
            "pumpkin2_par",
            "pumpkin3_par",
            "ghost1_par",
            "ghost2_par",
            "spirit1_par",
            "witch1_par",
            "witch2_par",
            "friend_kyosuke1_par",
            "friend_makoto1_par",
            "jack1_par",
            "ink_bottle_par",
            "ink_spawn_par",
            "sugar_del_par",
            "sugar_to_sleep_par",
            "fun_arakida1_par",
            "fun_mob1_par",
            "ink_damage_par",
            "writer_makoto_damage_par",
            "makoto_ranking1_par",
            "makoto_ranking2_par",
            "makoto_ranking3_par",
            "coffee_damage_par",
            "coffee_hit_par",

            // nemuri
            "kujo_pillow_par",
            "futon1_par",
            "futon2_par",
            "futon3_par",
            "pillow_kujo1_par",
            "target_shindo1_par",
            "target_shindo2_par",
            "target_shindo3_par",
            "feather1_par",
            "pillow1_par",
            "pillow2_par",
            "dead_kujo1_par",
            "dead_kujo2_par",
            "dead_kujo3_par",
            "virus_shindo1_par",
            "virus_shindo2_par",
            "virus1_par",
            "virus2_par",
            "shoes1_par",
            "shoes2_par",
            "cyuubo1_par",
            "cyuubo2_par",
            "spatol_par",
            "bird1_par",
            "egg1_par",
            "egg2_par",
            "yakuza_par",

            //snow
            "winter_general1_par",
            "winter_general2_par",
            "frozen_piece1_par",
            "frozen_piece2_par",
            "sugano_snow_trow_par",
            "ice_tokeru1_par",
            "xmas_ball_par",
            "xmas_tree_up_par",
            "xmas_tree_complete_par",
            "yui_santa_par",
            "present_par",
            "tonakai_santa_par",
            "house_par",
            "asa_snow_hitto_par",
            "asa_snow_die_par",
            "asa_snowman_par",
            "snow_macchi_par",
            "snow_tokeru_par",
            "suga_snowman_par",
            "snowball_par",
            "santa_housepresent_par",
            "nabe1_par",
            "nabe_complete_par",
            "kaname_bam_par",
            "mochi_dam_par",
            "mochi_esplo_par",
            "kotatsu_par",
            "kuraina1_par",
            "hanetsuki_par",
            "inu_asa1_par",
            "inu_asa2_par",
            "natsume_snow1_par",
            "natsume_snow2_par",
            "kamakura_par",
            "kamakura_natsu_par",
            "toku_par",
            "miyase_toku_par",
            "samui_kaze_par",
            "mochi_spawn_par",
            "dyna_number",
            "dyna_piece_number",
            "boss_number",
            "hono1_par",
            "hono2_par",
            "hono3_par",
            "footmark_kira_par",
            "bikkuri_par",
            "bomb_bikkuri_par",
            "hira_h_par",
            "hira_v_par",
            "snow_lunch_par",
            "boss_flame2_par",

            "teddy_bear1_par",
            "teddy_bear_comp_par",
            "flower_selnorio1_par",
            "nuigurumi_maki1_par",
            "valley_otani1_par",
            "big_valley_des_par",
            "revel_kagura_comp_par",
            "revel_kagura_maki_par",
            "fashion_monster1_par",
            "fashion_piece_des_par",
            "friend_kagura1_par",
            "wool_hit_par",
            "measure_hit_par",
            "measure_powhit_par",
            "measure_bomb_par",
            "measure_bomb1_par",
            "sewing_box_hit_par",
            "nemuri_sle_par",
            "fashion_monster_summ_par",
            "sewing_box_button_par",
            "arrow_yokonew_par",
            "cacao_number",
            "naruse_hit_par",
            "naruse_die_par",
            "naruse_gm_par",
            "aoya_naru_par",
            "chocobox_hit_par",
            "choco_hit_par",
            "giri_choco_par",
            "love_choco_par",
            "cacao_tree_comp_par",
            "cacao_ferty_par",
            "cacao_water_par",
            "cacao_summ_par",
            "cook_ao_par",
            "kiri_summ_par",
            "pancake_fruit_par",
            "pancake_comp_par",

            "warm_day_tenki_par",
            "cold_wave_tenki_par",
            "snow_tenki_par",
            "rain_tenki_par",

            "cacao_up_par",
            "bowl_number",
            "mallow_hit_par",
            "bouquet_hit_par",
            "cocoa_mag_hit_par",
            "cocoa_mag_change_par",
            "bowl_milk_par",
            "bowl_flour_par",
            "bowl_com_par",
            "bowl_cookie_par",
            "cookie_hit_par",
            "champagne_hit_par",
            "champagne_bomb_par",
            "mushiba_hit_par",
            "mal_kyosuke_mushi_par",
            "mal_kyosuke_mal_par",
            "mal_kyosuke_don_par",
            "bricks_hit_par",
            "bike_par",
            "karao_number",
            "kara_aoyui_hit_ap",
            "remocon_hit_par",
            "onpu_hit_par",			// 音符ヒットエフェクト
            "karao_machine_hit_par",
            "karao_machine_change_par",
            "karao_machine_clear_par",

            "soda_spawn_par",
            "soda_hit_par",
            "soda_glass_hit_par",
            "party_sugano_hit_par",
            "party_sugano_clear_par",
            "sing_seki_hit_par",
            "sing_seki_die_par",
            "karao_tenin_spawn_par",
            "karao_tenin_hit_par",
            "sing_seki_change_par",
            "sing_seki_spawn_par",

            "yui_chalktrwo_par",
            "yui_chalk_hit_par",
            "yui_chalk_throw_par",
            "chalk_hit_par",
            "study_kana_hit_par",
            "study_kana_die_par",
            "flask_maru_par",
            "flask_batsu_par",
            "flask_comp_par",
            "kusuri_hit_par",
            "teach_makoto_sle_par",

            "boss_cherry_hit_par",
            "boss_cherry_change_par",
            "boss_cherry_sum_par",
            "boss_cherry_die_par",
            "cherry_flower_hit_par",
            "cal_friend_hit_par",
            "cal_friend_eff_par",
            "chime_hit_par",
            "chime_eff_par",
            "chalk_era_hit_par",
            "chal_era_eff_par",
            "spanner_hit_par",

            "cherry_bloss_grow_par",
            "cherry_bloss_comp_par",
            "cherry_bud_hit_par",
            "BigBossBar_par",
            "sakura_tenki_par",

            "bet_chip_del_par",
            "roulette_hit_par",
            "roulette_chip_par",
            "cooktail_hit_par",
            "slots_hit_par",
            "slots_atari_par",
            "slots_seven_par",

            "drunk_piece_par",
            "limo_par",
            "trump_hit_par",
            "otani_dealer_par",
            "aoyama_hit_par",
            "aoyama_trump_par",
            "pistol_hit_par",
            "pistol_shoot_par",
            "statue_hit_par",
            "statue_del_par",
            "miyase_fishing_chance_par",
            "miyase_fishing_fishing_par",

            "bbq_collect_par",
            "bbq_comp_par",
            "bbq_burn_par",
            "bbq_pom_hit_par",
            "campfire_ignition_par",
            "honeycomb_hit_par",
            "honeycomb_del_par",
            "scared_on_par",
            "scared_off_par",
            "pooh_bell_hit_par",
            "boss_bear_hit_par",
            "boss_bear_anger_par",
            "boss_bear_die_par",
            "wed_ring_hit_par",
            "pigeon_bell_hit_par",
            "wed_cake_del_par",
            "goshugi_hit_par",
            "goshugi_collect_par",
            "scissors_reach_par",
            "wed_bear_papa_cry_par",
            "wed_bear_letter_hit_par",
        };

        //gameloadで先にloadしとくもの
        private int[] startLoadParticle = { 1, 7, 8, 12, 15, 24, 26, 31, 33, 40, 48, 49, 51, 52, 55, 57, 66, 69, 70, 191, 216 };

        private RuntimeAnimatorController[] gameAnimator = new RuntimeAnimatorController[17];

        private List<string> animatorList = new List<string>() {
            "cube_controller",
            "heart_baku_controller",
            "boss_controller",
            "beam_controller",
            "bell_controller",
            "bike_controller",
            "chimney_controller",
            "cloud_controller",
            "cracker_controller",
            "weed_controller",
            "footmark_controller",
            "water_controller",
            "sloth_controller",
            "flame_boss_controller",
            "selnorio_friend_controller",
            "chimney_par"
        };

        private Transform pieceParent;
        public List<Piece> PieceBox = new List<Piece>();
        private static readonly System.Random rnd = new System.Random();

        public List<Piece> AllPiece = new List<Piece>();
        public int keyLimit = 3;
        public bool keyOver;
        public bool arrowFlag;
        public static Vector3 nilVector3 = new Vector3(-99f, -99f, -99f);
        /// <summary>
        /// One slot per board cell, indexed x * width + y in drop, spawn and checkNullPiece. A null
        /// slot is an empty cell that spawn will fill.
        /// </summary>
        private static Piece[] pieceMap = new Piece[Grid.width * Grid.height];

        public static int[,] array = new int[9, 9];
        public int[] availableTenki = new int[0];
        public int[] tenkiProbability = new int[0];
        public int changeTenkiProb = -1;
        /// <summary>
        /// Sized to match the eight names in tenkiAudioClipFiles.
        /// </summary>
        AudioClip[] tenkiSE = new AudioClip[8];
        string[] tenkiAudioClipFiles = { "sunny_weather1_puzzlese", "santa_weather1_puzzlese", "cold_wave_weather1_puzzlese", "blizzard_weather1_puzzlese", "snow_weather1_puzzlese", "warm_day_weather1_puzzlese", "rain_weather1_puzzlese", "sakura_weather1_puzzlese" };
        string[] tenkiPieceAudio = { "warm_day_weather2_puzzlese", "cold_wave_weather2_puzzlese", "snow_weather2_puzzlese" };
        bool tenkiEnd = false;
        string actualTenki = "normal";
        int tenkiNum = 0;
        int tenkiBuf = 0;
        string[] tenkiList = { "normal", "santa", "frozen_wind", "blizzard", "snow", "sun", "rain", "sakura" };
        List<string> tenkiPlusList = new List<string>();

        /// <summary>
        /// Loads one sound effect from the cache folder. The bundle file and the lookup key are
        /// both the given name, and the asset inside the bundle is expected to be the name plus
        /// ".mp3". On success the clip is stored and the bundle is unloaded with false, which keeps
        /// the loaded clip usable. On failure the name is stored in nullClipDic. Either way the
        /// name ends up in exactly one dictionary, and that is what stops GetPieceAudio's
        /// recursion. Dictionary.Add throws on a name already present, so callers check both
        /// dictionaries first, as GetPieceAudio does.
        /// </summary>
        public void LoadSECo(string filename)
        {
            var bundle = AssetBundle.LoadFromFile(Path.Combine(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath, filename));
            if (bundle != null)
            {
                AudioClip SoundClip = bundle.LoadAsset<AudioClip>(filename + ".mp3");
                Debug.Log("<color=\"green\">" + filename + ": SE Load Succeed</color>");
                gimClipDic.Add(filename, SoundClip);
                bundle.Unload(false);
            }
            else
            {
                nullClipDic.Add(filename, 0);
                Debug.LogError("SE Load Failed :" + filename);
            }
        }

        /// <summary>
        /// Forgets every loaded and failed clip name so the next GetPieceAudio reads from disk
        /// again, then forces a garbage collection. gimSourceDic is left alone, so existing
        /// AudioSources remain.
        /// </summary>
        public void DeleteAudio()
        {
            gimClipDic.Clear();
            nullClipDic.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Three-way lookup. A cached clip is returned directly, and a known failure returns
        /// AudioManager.defaultSound. An unknown name is loaded and then looked up once more. For
        /// example, a first request for a name whose bundle is missing adds it to nullClipDic, and
        /// the recursive call returns the default sound. Later requests for that name never touch
        /// the disk.
        /// </summary>
        public AudioClip GetPieceAudio(string clipName)
        {
            if (gimClipDic.ContainsKey(clipName))
            {
                return gimClipDic[clipName];
            }
            else if (nullClipDic.ContainsKey(clipName))
            {
                return AudioManager.defaultSound;
            }
            else
            {
                LoadSECo(clipName);
                return GetPieceAudio(clipName);
            }
        }

        /// <summary>
        /// On first use of a source name, a new AudioSource is added to PieceAudio, registered and
        /// configured as a sound-effect source through GameAudioManager.SetAudioSource. The method
        /// then calls itself, and that second call takes the first branch to assign and play the
        /// clip.
        /// </summary>
        public void PlaySound(string sourceName, string clipName)
        {
            if (gimSourceDic.ContainsKey(sourceName))
            {
                gimSourceDic[sourceName].clip = GetPieceAudio(clipName);
                gimSourceDic[sourceName].Play();
            }
            else
            {
                var source = PieceAudio.AddComponent<AudioSource>();
                gimSourceDic.Add(sourceName, source);
                GameAudioManager.SetAudioSource(ref source, GameAudioType.SE);
                PlaySound(sourceName, clipName);
            }
        }

        private static Dictionary<string, int> aqw;

        /// <summary>
        /// Publishes this instance through the static action field before any Start or Update runs
        /// on it.
        /// </summary>
        private void Awake()
        {
            action = this;
        }

        /// <summary>
        /// Converts the screen position to world space with the main camera and returns the
        /// GameObject of a 2D collider under that point, or null if there is none. Only x and y of
        /// the converted point are used.
        /// </summary>
        public GameObject pieceTouchChecker(Vector3 mousePosition)
        {

            Vector3 aaa = Camera.main.ScreenToWorldPoint(mousePosition);
            Vector2 wp = new Vector2(aaa.x, aaa.y);
            if (Physics2D.OverlapPoint(wp))
            {
                return Physics2D.OverlapPoint(wp).gameObject;
            }
            return null;
        }

        /// <summary>
        /// Returns false while either piece is Moving or Drop, so a pair that is still animating
        /// cannot be swapped. Otherwise it plays particle 55 on the pointer's animator first, so
        /// the effect shows even when the later distance test fails. The pair passes when their
        /// local positions are at most 1 apart. For example, (2,3) and (2,4) are 1 apart and pass,
        /// while the diagonal (2,3) and (3,4) are about 1.41 apart and fail.
        /// </summary>
        public bool DistanceChecker(GameObject pointer, GameObject selected)
        {
            Vector2 pointerPosition = Vector2.zero;
            Vector2 selectedPosition = Vector2.zero;

            pointerPosition = pointer.transform.localPosition;
            selectedPosition = selected.transform.localPosition;

            Piece pp = pointer.GetComponent<Piece>();
            Piece ss = selected.GetComponent<Piece>();
            if (pp.situation == PieceManager.PieceSituation.Moving ||
                ss.situation == PieceManager.PieceSituation.Moving ||
                pp.situation == PieceManager.PieceSituation.Drop ||
                ss.situation == PieceManager.PieceSituation.Drop)
            {
                return false;
            }
            action.InstantiateParticle(pointerPosition, 55, -5, pp.animator.transform);

            if (Vector2.Distance(pointerPosition, selectedPosition) <= 1f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a swap between two adjacent pieces takes effect. If it does, the turn is
        /// run; if not, the pair is sent back.
        /// </summary>
        public void RuleChecker(GameObject pointer, GameObject selected)
        {
            Piece pp = pointer.GetComponent<Piece>();
            Piece ss = selected.GetComponent<Piece>();

            // Fixed gimmicks use the same x * width + y index as pieceMap, so each lookup finds
            // the gimmick under that piece's cell.
            FixGimmick ppfix = GimmickManager.fixGimmicks[(int)pp.Position.x * width + (int)pp.Position.y];
            FixGimmick ssfix = GimmickManager.fixGimmicks[(int)ss.Position.x * width + (int)ss.Position.y];

            // When either cell holds a wall and WallCheck agrees, the swap is dropped with only an
            // error log. No sound plays and no back animation is started.
            if (ppfix.state == GimmickManager.FixGimmickState.wall)
            {
                if (WallCheck(pointer, selected))
                {
                    Debug.LogError("dame1" + ppfix.Position + "  " + ppfix.state);
                    return;
                }
            }
            if (ssfix.state == GimmickManager.FixGimmickState.wall)
            {
                if (WallCheck(pointer, selected))
                {
                    Debug.LogError("dame2" + ssfix.Position + "  " + ssfix.state);
                    return;
                }
            }

            // For each piece, the same-type pieces in its column and its row are gathered as if it
            // stood at the other piece's position, and Util.ListPlus adds the piece itself. A
            // count of 3 or more is a line. For example, moving a piece between two of its type in
            // a row gives 2 from the row plus itself, which makes 3.
            List<Piece> tempPP = Util.ListPlus(pp.GetCollumn(ss.Position, pp.Type, null), pp.GetRaw(ss.Position, pp.Type, null), pp);
            List<Piece> tempSS = Util.ListPlus(ss.GetCollumn(pp.Position, ss.Type, null), ss.GetRaw(pp.Position, ss.Type, null), ss);

            // The swap is accepted when either piece would form a line, when either piece is a
            // rainbow, or when the pair is two special pieces: two initiating bombs, two arrows in
            // any direction, or a bomb with an arrow.
            if (tempPP.Count >= 3 || tempSS.Count >= 3 ||
                pp.powerType == PowerType.rainbow || ss.powerType == PowerType.rainbow ||
                (pp.powerType == PowerType.initiatingBomb &&
                    ss.powerType == PowerType.initiatingBomb) ||
                ((pp.powerType == PowerType.arrowHorizontal || pp.powerType == PowerType.arrowVertical) &&
                    (ss.powerType == PowerType.arrowHorizontal || ss.powerType == PowerType.arrowVertical)) ||
                (pp.powerType == PowerType.initiatingBomb &&
                    (ss.powerType == PowerType.arrowVertical || ss.powerType == PowerType.arrowHorizontal)) ||
                (ss.powerType == PowerType.initiatingBomb &&
                    (pp.powerType == PowerType.arrowVertical || pp.powerType == PowerType.arrowHorizontal)) ||
                (pp.powerType == PowerType.rainbow &&
                    (ss.powerType == PowerType.arrowHorizontal || ss.powerType == PowerType.arrowVertical)) ||
                (ss.powerType == PowerType.rainbow &&
                    (pp.powerType == PowerType.arrowHorizontal || pp.powerType == PowerType.arrowVertical)) ||
                (pp.powerType == PowerType.rainbow && ss.powerType == PowerType.initiatingBomb) ||
                (ss.powerType == PowerType.rainbow && pp.powerType == PowerType.initiatingBomb) ||
                (pp.powerType == PowerType.rainbow && ss.powerType == PowerType.rainbow) ||
                (ss.powerType == PowerType.rainbow && pp.powerType == PowerType.rainbow))
            {
                // A rainbow cannot be swapped with any of the four doughnut colors, whichever side
                // it is on. The pair gets the same low sound and back animation as a rejected
                // swap.
                if (pp.powerType == PowerType.rainbow)
                {
                    if (ss.State == PieceColor.Doughnut1 || ss.State == PieceColor.Doughnut2 ||
                        ss.State == PieceColor.Doughnut3 || ss.State == PieceColor.Doughnut4)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.slideLow, 1.0f);
                        pp.ResetScale(true);
                        ss.ResetScale(true);
                        pp.SetBackAnimation(ss.Position);
                        ss.SetBackAnimation(pp.Position);
                        return;
                    }
                }

                if (ss.powerType == PowerType.rainbow)
                {
                    if (pp.State == PieceColor.Doughnut1 || pp.State == PieceColor.Doughnut2 ||
                        pp.State == PieceColor.Doughnut3 || pp.State == PieceColor.Doughnut4)
                    {
                        AudioManager.PlaySoundEffect(AudioManager.GameSe.slideLow, 1.0f);
                        pp.ResetScale(true);
                        ss.ResetScale(true);
                        pp.SetBackAnimation(ss.Position);
                        ss.SetBackAnimation(pp.Position);
                        return;
                    }
                }

                // The order of an accepted swap matters. SaveData is called before
                // swapPiecePosition moves anything, with the pair visible in ugokuPiece only
                // during that call. Next, turn-start hooks run, the pieces trade places, matches
                // are processed, and then the gimmicks' turn-start runs.
                StopDrop = false;
                ugokuPiece[0] = pp;
                ugokuPiece[1] = ss;
                TorretroSaveDataSchema.instance.SaveData();
                ugokuPiece[0] = null;
                ugokuPiece[1] = null;
                callBeginOfTurn();
                swapPiecePosition(pp, ss);
                pieceProcess(tempPP, tempSS, pointer, selected);
                GimmickManager.callBeginOfTurn();
                if (StageManager.CurStageType == StageManager.StageType.move)
                {
                    GameManager.action.MoveCount = -1;
                }
                SkillManager.skillMana.SetSubSkillTurn(false);
                // The state moves to DropAndSpawn only if processing the swap did not already end
                // the game in Win or Lose, so a finished game is not pulled back into play.
                if (GameManager.curState != GameState.Win && GameManager.curState != GameState.Lose)
                {
                    GameManager.SetState(GameState.DropAndSpawn);
                }
                AudioManager.PlaySoundEffect(AudioManager.GameSe.slide, 1.0f);
            }
            else
            {
                // A rejected swap plays the low slide sound and resets both scales. Each piece is
                // given the other's position for its back animation.
                AudioManager.PlaySoundEffect(AudioManager.GameSe.slideLow, 1.0f);
                pp.ResetScale(true);
                ss.ResetScale(true);
                pp.SetBackAnimation(ss.Position);
                ss.SetBackAnimation(pp.Position);
            }

        }

        /// <summary>
        /// Settles any falling pieces at once unless StopDrop is set, then asks for a full drop
        /// cycle, which does nothing if one is already running.
        /// </summary>
        public void DropPieceW()
        {
            if (!StopDrop)
            {
                drop();
            }
            DropPiece();
        }

        /// <summary>
        /// Starts one drop cycle with the given wait, 0.38 seconds by default.
        /// </summary>
        public void DropPiece(float delayTime = 0.38f)
        {
            // Does nothing while PuzzleScore is 0, while a cycle is already running, or while the
            // save data reports setNotOver. The isRun check is what turns the repeated calls made
            // from spawn into a single new cycle.
            if (GameManager.action.PuzzleScore == 0 || isRun || TorretroSaveDataSchema.instance.setNotOver)
            {
                return;
            }
            pieceDropRunning = true;
            if (GameManager.curState != GameState.Win && GameManager.curState != GameState.Lose)
            {
                GameManager.SetState(GameState.DropAndSpawn);
            }
            Delay = delayTime;
            DropAndSpawn();
        }

        private void DropAndSpawn()
        {
            if (!isRun)
            {
                StartCoroutine(dropAndSpawn());
            }
        }

        /// <summary>
        /// Runs one drop cycle: wait, let fixed gimmicks act, settle falling pieces, fill empty top
        /// cells, then check for moves. Each step after the drop comes after the end of a frame.
        /// </summary>
        private IEnumerator dropAndSpawn()
        {
            // StartCoroutine runs this body right away up to the first yield. Setting the flag
            // here therefore makes it visible to any DropPiece call later in the same frame.
            isRun = true;
            // The flag is cleared before leaving so that a later DropPiece can start a new cycle
            // once StopDrop is false again.
            if (StopDrop)
            {
                isRun = false;
                yield break;
            }

            yield return new WaitForSeconds(Delay);
            Delay = 0;

            // End-of-turn fixed gimmicks act after the wait and before pieces fall.
            GimmickManager.callFixGimmickEndOfTurn();

            drop();

            // The flag is cleared before spawn() on purpose. spawn's first DropPiece call can then
            // start a new cycle, which drops the newly created pieces after its own delay.
            isRun = false;
            yield return new WaitForEndOfFrame();


            spawn();

            yield return new WaitForEndOfFrame();
            // The move check runs last, once new pieces exist in every empty top cell.
            chekNoMove();


        }

        /// <summary>
        /// Repeats sweeps across all columns until a sweep creates nothing. In each column, the
        /// cell at maxY[i] is filled when it is empty, unless its fixed gimmick is both a wall and
        /// of Type 2. Each new piece is marked to drop and starts with value h[i] + 11, so pieces
        /// created in one column during one call get 11, 12, 13 and so on. The counter advances and
        /// another sweep is forced even when PieceInstantiate returns nothing. The loop ends only
        /// when every column's top cell is filled or blocked.
        /// </summary>
        private void spawn()
        {
            bool check = true;
            Array.Clear(h, 0, height);

            while (check)
            {
                check = false;

                for (int i = 0; i < width; i++)
                {
                    Piece p = pieceMap[i * width + maxY[i]];
                    FixGimmick fg = GimmickManager.fixGimmicks[i * width + maxY[i]];

                    if (p == null && (fg.state != GimmickManager.FixGimmickState.wall || fg.Type != 2))
                    {
                        Piece NP = PieceInstantiate(i, maxY[i], null, ProbabilityCalclator.DetermineFromDict<int>(dropPiece));
                        if (NP)
                        {
                            NP.drop = true;
                            NP.PieceDrop(h[i] + 11);
                        }
                        h[i]++;
                        check = true;
                        // The first of these calls starts the next drop cycle. Because that
                        // coroutine sets isRun before its first yield, the remaining calls in this
                        // spawn return early.
                        DropPiece();
                    }
                }
            }
        }

        /// <summary>
        /// Settles pieces row by row starting at y = 0, moving across x within each row. Empty
        /// slots, Dead pieces and pieces whose drop flag is false are skipped. It reads through
        /// PieceMap, whereas spawn and checkNullPiece read the static pieceMap directly.
        /// </summary>
        private void drop()
        {
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Piece p = PieceMap[x * width + y];
                    if (p && p.situation != PieceSituation.Dead && p.drop)
                    {
                        p.PieceDrop();
                    }
                }
            }
        }

        /// <summary>
        /// Logs the index of every empty board slot. The local loop variable h hides the h field
        /// inside this method.
        /// </summary>
        void checkNullPiece()
        {
            for (int w = 0; w < width; w++)
            {
                for (int h = 0; h < height; h++)
                {
                    if (pieceMap[w * width + h] == null)
                    {
                        Debug.Log("NullPiece = " + (w * width + h));
                    }

                }
            }
        }


    }
}
