using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Manager{
	public partial class PieceManager : Grid {
		public enum PieceState {
			none = -1,
			normal,//-none
			arrowHorizontal,//-HorizontalArrow
			arrowVertical,//-VerticalArrow
			bomb,//-Bomb
			rainbow,//-Rainbow
			eviPiece,//-success
			sle,//-SwitchingPair
			dynaPiece,//-none
			dyna,//-Dynamite
			key,//-Key
			eviBlock,//-MultiColor
			dount,//-Donuts
			clock,//-Clock
			heartBomb,//-AreaBomb
			heavyBallon,//-Balloon
			cell = 18,//-General
			cloud,//-cloud
			crack,//-CrackingFloor
			cube,//-IceFloor
			water,//-SplashingWater
			magma,//-LavaFloor
			weed,//-Weed
			trafficker = 26,//-Trafficker
			junkie,//-JonkiesWithdrawal
			starCube,//-StarCube
			donutEater,//-DonutEater
			donutMark,//-DonutMark
			footMark,//-FootprintsOnTheWall
			cracker,//-Firework
			beamDrop,//-BeamFromHeaven
			bell,//-Chime
			ballon,//-LightBalloon
			muddyWater,//-WaterMarking
			chimney,//-chimney
			numSwitch,//-Rocker
			movingBeam,//-SlidingBeam
			thunder,//-Thunder
			sloth,//-Sloth
			oil = 43,
			donutCube,//-DonutCube
			asagiri,//-IcedAsagiri
			arakiba,//-IcedArakida
			otani,//-IcedOtani
			maki,//-IcedMaki
			kagura,//-IcedKagura
			selnorio,//-IcedSelnorio
			makoto,//-IcedMakoto
			kyosuke,//-IcedKyosuke
			hattori,//-IcedHattori
			sugano,//-IcedSugano
			kirisima,//-IcedSirisyama
			kaname,//-IcedKaname
			shindo,//-IcedShindo
			kujyo,//-IcedKujo
			miyase,//-IcedMiyase
			timeCube,//-TimeCube
			eviCube,//-EvilCube
			watabe,//-WatabeBoss
			seki,//-Seki Boss
			kingyo,//-Kingyo
			wataame,//-Wataame
			shatekiGun,//-Shateki
			arakida_fes,//-ArakidaFes
			mato,//-Mato
			milk_bottle,//-Milk Bottle
			empty_bottle,//-Empty Bottle
			milk,//-Milk
			friend_maki,//-Friend Maki
			flame,//-Flame
			bossfire,//-BossFire
			friend_imaoji,//-Friend Imaoji
			friend_watabe,//-Friend Watabe
			friend_aoyama,//-Friend Aoyama
			gomi,//-Gomi
			bike,//-Bike
			friend_imaoji2,//-Friend Imaoji 2
			chain,//-Chain
			testuBall,//-TetsuBall
			okashiEater,//-Ookashi Eater
			hotel = 85,//-Hotel
			floor,//-Floor
			flower,//-Flower
			friend_selnorio,//-Friend Selnorio
			stuff,//-fuwafuwaofuton
			hotel_finish,//-HotelFinish
			koumori,//-Koumori
			stuff2,//-fuwafuwaofuton2
			bones,//-bones japanese
			jack,//-jacklantarn
			candy,//-candy
			pumpkin,//-pumpkin
			ghost,//-ghost
			spirit,//-sprit
			witch,//-witch
			friend_kyousuke,//-Friend kyousuke
			friend_makoto,//-Friend Makoto
			script = 102,	//-script
			ink,			//-ink
			ink_bottle = 103,		//-ink
			sugar = 105,	//-sugar
			sugar_makoto,	//-makoto's sugar
			coffee,			//-coffee
			fan_arakida,	//-fan_arakida
			writer_makoto,	//-writer_makoto
			empty_ink_bottle,//-empty_ink_bottl
			fan_mob,		//-fanmob
			ranking_makoto,	//-ranking_makoto
			monkey,			//-monkey
			manju,
			ofuton,
			pillow_kujo,
			target_shindo,
			feather,
			pillow,
			dead_kujo,
			drug,
			virus_shindo,
			virus,
			biliardo_ball,
			shoes,
			cyuubo,
			spatol,
			bird,
			egg,
			yakuza_otani,
			yakuza,
			winter_general,//-winter_general
			friend_otani,	//-friend_otani
			frozen_piece,
			frozen_water,
			snow,
			snow_cannon,
			ice_cube,
			invicible_cube,
			xmas_ball,
			xmass_tree,
			xmas_star,
			tonakai,
			yui_santa,
			present,
			friend_snow,
			white_fox,
			ice_boss,
			aoyama_friend_macchi,
			santa = 151,
			house,
			asagiri_snow,
			nabe,
			sozai1,
			sozai2,
			sozai3,
			sozai4,
			sozai5,
			kaname_bam,
			kirishima_bam,
			mochi,
			kotatsu,
			kuraina,
			inu,
			asagiri_oni = 167,
			natsume_snow = 168,
			kamakura = 169,
			miyase_toku = 170,
			toku,
			teddy_bear,
			bear_button,
			ribbon = 189,
			flower_selnorio = 174,
			teddy_maki = 175,
			valley_otani = 176,
			valley,
			revel_kagu_r,
			fashion_monster,
			fashion_piece,
			friend_kagura,
			wool,
			measure,
			measure_up,
			sewing_box,
			teddy_bear_comp,
			naruse_choco,
			aoyama_naruse,
			choco_box = 189,
			giri_choco,
			love_choco,
			cacao_tree0,
			cacao_sozai,
			cook_ao_,
			cook_kiri,
			miss_dish,
			pan_cake,
			fruits,
			cacao_tree1,
			mallow,
			bouquet,
			cocoaMag_aru,
			cocoaMag_nasi,
			flour,
			bowl,
			cookie,
			champagne,
			cocoa_seki,
			mushiba,
			mallow_kyousuke,
			bricks,
			kara_ao_yui,
			remocon,
			onpu,
			karaoke_machine,
			cream_soda,
			cream_soda_glass,
			party_sugano,
			party_sozai,
			sing_seki,
			kara_door,
			kara_tenin,
			empty_soda,
			chalk_yui,
			chalk,
			study_kaname,
			flask,
			reagen,
			teacher_makoto,
			boss_cherry,
			cherry_flower,
			cupboard,
			calorie_friend,
			chime = 236,
			chalk_eraser,
			spanner,
			casino_Chip = 240,
			drunk_Piece = 245,
			bullet = 251,
			fishing_miyase = 254,
			scared_piece = 259,
			little_bear = 262,
			scissors = 273,
			goshugi = 270,
			treasureBox,//-treasure box (the delete skills list it; no piece has it yet)
		}

		public enum PowerType {
			none,
			initiatingBomb,//-disho burn
			exprosionBomb,//-burn
			arrowHorizontal,//-arrow-horizontal
			arrowVertical,//-arrow-vertical
			rainbow,//-rainbow
			arrow_bomb,
			rainbow_arrow,
			rainbow_bomb,
			rainbow_rainbow,
		}

		public enum SummonType {
			ao = 1,//-AoyamaSmit
			seki,//-Sekishuei
			natsu,//-Natsume
			ima,//-Imaoji
			wata,//-Watabe
			yui,//-Asagiri
			ao_ho,//-PieceChangeH
			seki_ho,//-PieceChanginShuei
			natsu_ho,//-PieceChangeN
			ima_ho,//-PieceChangeI
			wata_ho,//-PieceChangeNW
			yui_ho,//-PieceChangeA
			ao_ver,//-PieceChangeV
			seki_ver,//-PieceChangeShueiV
			natsu_ver,//-PieceChangeNV
			ima_ver,//-PieceChangeIV
			wata_ver,//-PieceChangeWV
			yui_ver,//-PieceChangeAV
			ao_bomb,//-PieceChangeBAum
			seki_bomb,//-PieceChangeShueiBomb
			natsu_bomb,//-PieceChangeNBomb
			ima_bomb,//--PieceChangeIBomb
			wata_bomb,//-PieceChangeWBomb
			yui_bomb,//-PieceChangeBomb
			rainbow,//-Rainbow
			ao_evi_1,//-AoyamaEvi1
			ao_evi_3,//-AoyamaEvi3
			ao_evi_5,//-AoyamaEvi5
			seki_evi_1,//-SekiEvi1
			seki_evi_3,//-SekiEvi3
			seki_evi_5,//-SekiEvi5
			natsu_evi_1,//-NatsuEvi1
			netsu_evi_3,//-NatsuEvi3
			natsu_evi_5,//-NatsuEvi5
			ima_evi_1,//-ImaojiEvi1
			ima_evi_3,//-ImaojiEvi3
			ima_evi_5,//-ImaojiEvi5
			wata_evi_1,//-WataEvi1
			wata_evi_3,//-WataEvi3
			wata_evi_5,//-WataEvi5
			yui_evi_1,//-YuiEvi1
			yui_evi_3,//-YuiEvi3
			yui_evi_5,//-YuiEvi5
			ao_sle,//-SmithSle
			seki_sle,//-ShueiSle
			natsu_sle,//-NatsuSle
			ima_sle,//-ImaojiSle
			wata_sle,//-WataSle
			yui_sle,//-YuiSle
			ao_dyna,//-AoDyna
			seki_dyna,//-Shuei
			natsu_dyna,//-Natsu
			ima_dyna,//-Ima
			wata_dyna,//-Watabe
			yui_dyna,//-Yui
			dynamite,//-Dynamite
			key,//-Key
			evi_block_1,//-MultiColor1
			evi_block_3,//-MultiColo3
			evi_block_5,//-MultiColo5
			donut_1,//-Donut1
			donut_3,//-Donut3
			donut_5,//-Donut5
			clock_1,//-Clock1
			clock_3,//-Clock3
			clock_5,//-Clock5
			heart_bomb,//-AreaBom
			heavy_balloon,//-LightB
			cloud_1 = 73,//-cloud1
			cloud_2,//-cloud2
			cloud_3,//-cloud3
			crack_1,//-CrackingFloor1
			crack_2,//-CrackingFloo2
			crack_3,//-CrackingFloo3
			cube_1,//-IceFloor1
			cube_2,//--IceFloo2
			water,//-SplashingWater
			magma,//-LavaFloor
			weed_1,//-Weed1
			weed_2,//-Weed2
			weed_3,//-Weed3
			trafficker = 92,//-Trafficker
			junkie,//-JonkiesWithd
			star_cube1,//-StarCube1 star_cube2
			star_cube2,//-StarCube2 star_cube2
			donut_eater,//-DonutEater
			donut_mark,//-DonutMark
			footmark,//-FootprintsOnT
			cracker,//-Firework
			beam_drop,//-BeamFromHeav
			bell,//-Chime
			balloon,//-LightBalloo
			muddy_water,//-WaterMarkin
			chimney,//-chimne
			switch_,//-Rocker
			moving_beam,//-SlidingBea
			thunder,//-Thunder
			sloth,//-Sloth
			oil = 112,
			donutCube1_1,//-DonutCube1
			donutCube1_2,//-DonutCube1_2
			donutCube3_1,//-DonutCube3
			donutCube3_2,//-DonutCube3_2
			donutCube5_1,//-DonutCube5
			donutCube5_2,//-DonutCube5_2
			asagiri,//-IcedAsagiri
			arakida,//-IcedArakida
			otani,//-IcedOtani
			maki,//-IcedMaki
			kagura,//-IcedKagura
			selnorio,//-IcedSelnorio
			makoto,//-IcedMakoto
			kyosuke,//-IcedKyosuke
			hattori,//-IcedHattori
			sugano,//-IcedSugano
			kirisima,//-IcedSirisyama
			kaname,//-IcedKaname
			shindo,//-IcedShindo
			kujyo,//-IcedKujo
			miyase,//-IcedMiyase
			timeCube1_1,//-TimeCube1_1
			timeCube1_2,//-TimeCube1_2
			timeCube3_1,//-TimeCube3_1
			timeCube3_2,//-TimeCube3_2
			timeCube5_1,//-TimeCube5_1
			timeCube5_2,//-TimeCube5_2
			eviCube1_1,//-EvilCube1
			eviCube1_2,//-EvilCube1_2
			eviCube3_1,//-EvilCube3
			eviCube3_2,//-EvilCube2_2
			eviCube5_1,//-EvilCube5
			eviCube5_2,//-EvilCube5_2
			watabe = 148,//-WatabeBoss
			sekiBoss,//-Seki Boss
			kingyo,//-Kingyo
			wataame1,
			wataame2,
			wataame3,
			shateki_gun,//-Shateki
			arakida_fes,//-ArakidaFes
			mato,//-Mato
			milk_bottle,//-Milk Bottle
			empty_bottle,//-Empty Bottle
			milk,//-Milk
			friend_maki,//-Friend Maki
			flame,//-Flame
			bossfire,//-BossFire
			friend_imaoji,//-Friend Imaoji
			friend_watabe,//-Friend Watabe
			friend_aoyama,//-Friend Aoyama
			gomi3,//-Gomi
			bike,//-Bike
			friend_imaoji2,//-Friend Imaoji 2
			gomi2,
			gomi1,
			chain,//-Chain
			tetsu_ball,//-TetsuBall
			okashi_eater,//-Ookashi Eater
			okashi,//-Okashi
			hotel,//-Hotel
			floor,//-Floor
			flower_1,//-Flower
			friend_selnorio,//-Friend Selnorio
			stuff,//-fuwafuwaofuton
			flower2,//-Flower
			flower3,//-Flower
			koumori,//-Koumori
			stuff2,//-fuwafuwaofuton2
			bones_1,//-bones japanese
			bones_2,//-bones japanese
			bones_3,//-bones japanese
			jack,//-jacklantarn
			candy_1,//-candy 1種類を変身
			candy_3,//-candy 1種類を3%で変身
			candy_5,//-candy 1種類を5%で変身
			pumpkin,//-pumpkin
			ghost,//-ghost
			spirit_1,//-sprit1種類を変身
			spirit_2,//-sprit1種類を2%で変身
			spirit_3,//-sprit1種類を4%で変身
			witch,//-witch
			friend_kyousuke,//-Friend kyousuke
			friend_makoto,//-Friend Makoto
			script,//-script
			ink,//-ink
			ink_bottle,//-ink
			sugar,//-sugar
			sugar_makoto,//-makoto's sugar
			coffee,//-coffee
			fan_arakida,//-fan_arakida
			writer_makoto,//-writer_makoto
			empty_ink_bottle,//-empty_ink_bottl
			fan_mob1,//-fanmob1
			ranking_makoto,//-ranking_makoto
			fan_mob2,//-fanmob2
			monkey,//-monkey
			manju,
			ofuton,
			pillow_kujo,
			target_shindo,
			feather,
			pillow,
			dead_kujo,
			drug,
			virus_shindo,
			virus,
			biliardo_ball,
			shoes,
			cyuubo,
			spatol,
			bird,
			egg,
			yakuza_otani,
			yakuza1,
			yakuza2,
			winter_general,//-winter_general
			friend_otani,//-friend_otani
			frozen_ao,
			frozen_seki,
			frozen_nat,
			frozen_ima,
			frozen_wata,
			frozen_yui,
			little_fire_boss,
			snow_1,
			snow_2,
			snow_3,
			snow_cannon,
			icecube_1,
			icecube_2,
			icecube_3,
			xmas_ball,
			xmas_tree,
			xmas_star,
			tonakai,
			yui_santa,
			present,
			friend_snow,
			white_fox,
			ice_boss,
			aoyama_macchi,
			frozen_water,
			santa = 260,
			house_1,
			house_2,
			house_3,
			xmas_ball2,
			asagiri_snow,
			nabe,
			sozai1,
			sozai2,
			sozai3,
			sozai4,
			sozai5 = 270,
			teddy_bear = 290,
			bear_button1,
			bear_button2,
			bear_button3,
			valley_m = 298,
			valley_r,
			valley_l,
			ao_fa = 303,
			seki_fa = 304,
			nat_fa = 305,
			ima_fa = 306,
			wata_fa = 307,
			yui_fa = 308,
			wool1 = 310,
			wool2 = 311,
			wool3 = 312,
			measure,
			measure_up,
			sewing_box,
			naruse_choco = 318,
			aoyama_naruse = 319,
			choco_box = 320,
			giri_choco = 324,
			love_choco = 325,
			cacao_tree = 327,
			shower = 328,
			fertilizer = 329,
			cook_ao_ = 330,
			cook_kiri = 331,
			miss_dish = 332,
			pan_cake = 333,
			fruit1 = 334,
			cocoa_m_aru = 343,
			cookie = 347,
			champagne = 348,
			cream_soda = 361,
			calorie_friend = 388,
			casino_Card = 418,
			bullet = 427,
			honeycomb = 438,
			bbq_creenpepper = 434,
			bbq_onions = 435,
			bbq_meat = 436,
			pigeon = 465, 
		}

		public enum PieceClass {
			UsualPiece,
			Gimmick,
			FixGimmick,
		}

		public enum PieceType {
			none = -1,
			aoyama,
			seki,
			natsume,
			imaoji,
			watabe,
			yui,
		}

		public enum PieceSituation {
			Action = 0,
			Moving,
			Waiting,
			Ready,
			Exploding,
			PowerPiece,
			Dead,
			Drop,
			GoingTarget,
		}

		/// <summary>
		/// Cells are stored column-major by x: index = x * width + y. The float coordinates are
		/// truncated to int, and there is no bounds check here.
		/// </summary>
		public static PieceManager.PieceState getGimmickType( Vector3 pos )
		{
			return pieceMap [(int)pos.x * PieceManager.width + (int)pos.y].state;
		}

		public static PieceManager.PieceState getGimmickType( int x, int y )
		{
			return pieceMap [x * PieceManager.width + y].state;
		}

		#region actionQue

		[Serializable]
		public struct PieceFuctionValue {
			public int index;
			public int nextFunct;
			public int nextFunct2;
			public object[] param;
		}

		[Serializable]
		public struct pieceFuction {
			public PieceFuctionValue[] funcValue;
		}



		#endregion

		/// <summary>
		/// Converts up to count pieces of the given state in the square around LastPos into
		/// newState. The square spans numMas-1 cells each way; with numMas = 2 that is a 3x3 block,
		/// giving 8 neighbours, since the centre is skipped.
		/// </summary>
		public bool GetNearMaseXPieceChange( Vector3 LastPos, PieceState state, int count, int numMas, PieceState newState, int particle = 0 )
		{
			bool newChange = false;
			int x = (int)LastPos.x;
			int y = (int)LastPos.y;
			List<Vector3> places = new List<Vector3>();
			// Only on-board cells are collected, so places may be empty, and then nothing changes
			// and false is returned.
			for( int i = -numMas + 1; i < numMas; i++ )
				for( int j = -numMas + 1; j < numMas; j++ )
				{
					if( i == 0 && j == 0 )continue;
					Vector3 newPos = new Vector3( LastPos.x + i, LastPos.y + j );
					if( !checkArea((int)newPos.x,(int)newPos.y) ) continue;
					places.Add( newPos );
				}
			// The candidates are visited in a random order, so which pieces change differs from
			// call to call.
			int[] Rnd = RandomManager.GetRandom( places.Count );
			for ( int k = 0; k < places.Count; k++ )
			{
				Piece piece = PieceMap[(int)places [Rnd [k]].x * Grid.Width + (int)places [Rnd [k]].y];
				// Only idle (Ready) pieces of the matching state change; moving or exploding
				// pieces are passed over and do not use up count.
				if ( piece && piece.state == state && piece.situation == PieceSituation.Ready )
				{
					piece.ChangeState( newState, 1 );
					action.InstantiateParticle( places[Rnd[k]] , particle, -5f);
					count--;
					newChange = true;
				}
				// The limit is checked after each candidate, so a count of zero or less still lets
				// the first candidate change.
				if ( count <= 0 )
					break;
			}
			return newChange;
		}


		/// <summary>
		/// Replaces up to count randomly chosen pieces of the given state with the piece definition
		/// id. It returns true if at least one piece was replaced.
		/// </summary>
		public bool ChangePiecebyId( PieceState state, int id, int count = 1, int par = 0, bool limit = false )
		{
			bool change = false;
        	List<Piece> pieces = GetRandomPiece( state, count, limit );
			for ( int k = 0; k < pieces.Count; k++ )
			{
				// Null entries from GetRandomPiece are skipped, so fewer than count pieces may
				// change.
				if ( pieces[k] )
				{
					pieces [k].ChooseClass( pieces [k].Position, PieceDataManager.GetPieceData( id ), true, true );
					action.InstantiateParticle( pieces[k].Position , par, -5f );
					change = true;
				}
			}
			if ( change )
				return true;
			return false;

		}

		/// <summary>
		/// Unlike GetNearMaseXPieceChange, this also includes the centre cell. With maseCount = 2
		/// it covers the full 3x3 block.
		/// </summary>
		public void ChangeNearPiece( Vector3 LastPos, int id, int maseCount, int particle )
		{
			int x = (int)LastPos.x;
			int y = (int)LastPos.y;
			for ( int i = -maseCount + 1; i < maseCount; i++ )
				for ( int j = -maseCount + 1; j < maseCount; j++ )
				{
					if ( !checkArea( x + i, y + j ))
						continue;
					Piece piece = PieceMap[(x + i) * Grid.Width + y + j];
					// State 0 is PieceState.normal, so only plain idle pieces are converted.
					// Gimmicks and busy pieces are left as they are.
					if ( piece && piece.State == 0 && piece.situation == PieceSituation.Ready )
					{
						piece.ChooseClass( piece.Position, PieceDataManager.GetPieceData( id ), true );
						action.InstantiateParticle( piece.Position , particle, -5f );
					}
					else
					if ( !piece )
					{
						action.PieceInstantiate( x + i, y + j, null, id );
						action.InstantiateParticle( new Vector3( (float)(x + i), (float)(y + j) ), particle, -5f );
					}
				}
		}


		/// <summary>
		/// This is the same sweep as ChangeNearPiece, but it selects idle friend pieces that are
		/// not bosses, instead of normal-state pieces.
		/// </summary>
		public void ChangeNearPieceTotal( Vector3 LastPos, int id, int maseCount, int particle )
		{
			int x = (int)LastPos.x;
			int y = (int)LastPos.y;
			for ( int i = -maseCount + 1; i < maseCount; i++ )
				for ( int j = -maseCount + 1; j < maseCount; j++ )
				{
					if ( !checkArea( x + i, y + j ) )
						continue;
					Piece piece = PieceMap [(x + i) * Grid.Width + y + j];
					if ( piece && !piece.isBoss && piece.isFriend && piece.situation == PieceSituation.Ready )
					{
						piece.ChooseClass( piece.Position, PieceDataManager.GetPieceData( id ), true );
						action.InstantiateParticle( piece.Position, particle, -5f );
					}
					else
					if ( !piece )
					{
						action.PieceInstantiate( x + i, y + j, null, id );
						action.InstantiateParticle( new Vector3( (float)(x + i), (float)(y + j) ), particle, -5f );
					}
				}
		}

		/// <summary>
		/// Picks a random value of T by ordering all values on random keys. The result is
		/// default(T) only if T has no values.
		/// </summary>
		public static T RandEnum<T>()
		{
			return System.Enum.GetValues( typeof( T ) ).Cast<T>()
				        .OrderBy( c => rnd.Next() ).FirstOrDefault();

		}

		/// <summary>
		/// Appends to places without clearing it, so the caller's existing entries are kept.
		/// </summary>
		public static void setGimmickPlaces( List<Vector3> places, PieceManager.PieceState state )
		{
			for ( int i = 0; i < pieceMap.Length; i++ )
			{
				if ( pieceMap [i] != null && pieceMap [i].state == state )
				{
					places.Add( pieceMap[i].Position );
				}
			}
		}

		/// <summary>
		/// Inverse of x * width + y. With width 9, num 21 gives 21 / 9 = 2 and 21 % 9 = 3, so (2,
		/// 3, 0). Out-of-range numbers give nilVector3.
		/// </summary>
		public static Vector3 reverseNumToVector3( int num )
		{
			if ( checkArea( num ) )
			{
				int x = num / width;
				int y = num % width;
				return new Vector3( x, y, 0 );
			}
			else
			{
				return nilVector3;
			}
		}

		/// <summary>
		/// There is no range check, so positions off the board give indexes outside the map.
		/// </summary>
		public static int reverseVector3toNum( Vector3 pos )
		{
			int num = (int)pos.x* width + (int)pos.y; 
			return num;
		}

		/// <summary>
		/// Tests only the flat index range 0 to width*height-1. It does not test whether x and y
		/// are each in range.
		/// </summary>
		public static bool checkArea( int num )
		{
			if ( num >= 0 && num < width * height )
				return true;
			else
				return false;
		}

		//指定した場所がギミックか判断
		public static bool isGimmick( int num )
		{
			if ( checkArea( num ) && PieceManager.pieceMap [num] != null && pieceMap [num].pieceClass == PieceClass.Gimmick)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills map with the Manhattan distance from (x, y). For example, cell (3, 4) measured
		/// from (1, 1) gets 2 + 3 = 5.
		/// </summary>
		public static void setDistanceMap( ref int[] map, int x, int y )
		{
			//mapは距離をしめす配列
			for (int i = 0; i < map.Length; i++)
			{
				int k = 0;
				int g = 0;
				//位置情報をベクトルへ
				Vector3 pos = reverseNumToVector3(i);
				// Indices beyond the board get distance 0, the same value as the origin cell
				// itself.
				if (pos != nilVector3)
				{
					//同じx,yは0
					k = System.Math.Abs(x - (int)pos.x);
					g = System.Math.Abs(y - (int)pos.y);
				}
				else
				{
					k = 0;
					g = 0;
				}
				//それぞれの距離を足した値はアイテムと目的のピースの距離
				map[i] = k + g;
			}
		}

		/// <summary>
		/// Returns a random free neighbour of pos (up, right, down or left), or nilVector3 if none
		/// is found.
		/// </summary>
		public static UnityEngine.Vector3 getAroundNoGimmickSpaceRandomly( Vector3 pos , bool kuhaku = true)
		{
			//周りに穴があるか
			if (!isNoGimmickSpaceAround(pos, kuhaku))
			{
				//なければヌル
				return nilVector3;
			}
			// Random probing is capped at 31 tries, so it can still return nilVector3 even though
			// the pre-check found a free side.
			int rndCount = 0;
			while (true)
			{
				//周囲をランダムに見て回る
				int k = rnd.Next(4);
				switch (k)
				{
				case 0:
					if (isNoGimmickSpace(pos + Vector3.up, kuhaku))
						return (pos + Vector3.up);
					break;
				case 1:
					if (isNoGimmickSpace(pos + Vector3.right, kuhaku))
						return (pos + Vector3.right);
					break;
				case 2:
					if (isNoGimmickSpace(pos + Vector3.down, kuhaku))
						return (pos + Vector3.down);
					break;
				case 3:
					if (isNoGimmickSpace(pos + Vector3.left, kuhaku))
						return (pos + Vector3.left);
					break;
				// Unreachable, since Next(4) only yields 0 to 3.
				default:
					return nilVector3;
				}
				rndCount++;
				if (rndCount > 30)
				{//30回まわす
					return nilVector3;
				}
			}
		}

		/// <summary>
		/// The same four-way test as the random picker, in a fixed order. It stops at the first
		/// free side.
		/// </summary>
		public static bool isNoGimmickSpaceAround(Vector3 pos, bool kuhaku)
		{
			//4方をみる「上から始まり時計回り」trueの場合はtrueを返す
			if (isNoGimmickSpace(pos + Vector3.up, kuhaku))
			{
				return true;
			}

			if (isNoGimmickSpace(pos + Vector3.right, kuhaku))
			{
				return true;
			}

			if (isNoGimmickSpace(pos + Vector3.down, kuhaku))
			{
				return true;
			}

			if (isNoGimmickSpace(pos + Vector3.left, kuhaku))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A cell counts as free if it holds an idle piece that can drop. Empty cells count only
		/// when kuhaku is true, and off-board cells never count.
		/// </summary>
		public static bool isNoGimmickSpace(Vector3 pos, bool kuhaku = false)
		{
			if (checkArea(pos))
			{
				Piece piece = PieceMap[(int)pos.x * Grid.Width + (int)pos.y];
				if (piece && piece.drop && piece.situation == PieceSituation.Ready)
				{
					return true;
				}
				if (!piece)
				{//pieceじゃない＝空白
					if (kuhaku)
					{//空白もtrue判定
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a display-only piece under sas that is not placed in the piece map.
		/// </summary>
		public static Piece CreateGimmickAtOutOfRange( int id, Transform sas, int x = 0, int y = 0 )
		{
			PieceDataManager.PieceDataStruct pieceData = PieceDataManager.GetPieceData( id );
			GameObject obj = Instantiate( GridManager.create.PiecePrefab );
			obj.transform.SetParent( sas, false );
			Piece Go_piece = obj.GetComponent<Piece>();
			// ChooseClass is given an off-board position of (20, 20); the real placement comes
			// from the localPosition set next.
			Go_piece.ChooseClass( new Vector3( 20f, 20f, 0f ), pieceData, false );
			obj.transform.localPosition = new Vector3( x, y, -1f );
			// The collider is disabled only when x or y is positive, so a piece left at (0, 0)
			// stays clickable.
			if ( x > 0 || y > 0 )
				Go_piece.MyColl.enabled = false;

			return Go_piece;
		}
	}
}
