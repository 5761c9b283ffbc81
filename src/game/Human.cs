/*
 * Holds the state of one person or vehicle on the map or race course, sets it up, and steps its
 * scripted behaviour. The two-argument constructor runs _init, takes an id from the save data,
 * resets fields, calls ChangeState, and then calls _setup, which sizes the position and rotation
 * ring buffers by type_. SetCar derives the speck_ stat array from the car, its parts and the
 * driver's skills before baseMaxRapid_ is read. ResetCornerSpeed fills per-corner speed limits for
 * the race course. Script drains the int[] commands queued in script_, finishing every command
 * that completes at once and stopping at the first that needs more frames. All instances share the
 * static apdat_ and canvas_.
 */
namespace game {

using System.Collections.Generic;
using java.lang;
using java.util;
using data;
using form;
using main;
using map;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.bsp;

public partial class Human : IBspObject {

	/// <summary>
	/// Values for type_; TYPE_END is the count of types, not a type. _setup gives TYPE_VEHICLE a
	/// one-entry position history and a course check reset, and gives TYPE_CHINDON a footprint
	/// list.
	/// </summary>
	public const int TYPE_HUMAN = 0;
	public const int TYPE_VEHICLE = 1;//バイク
	public const int TYPE_CARPENTER = 2;
	public const int TYPE_SPECIAL = 3;
	public const int TYPE_CHINDON = 4;
	public const int TYPE_END = 5;
	/// <summary>
	/// Cornering levels 0 to 4, with END as the count; ResetCornerSpeed iterates five levels to
	/// match.
	/// </summary>
	public const int CORNERINGREVISION_NONE = 0;
	public const int CORNERINGREVISION_LOW = 1;
	public const int CORNERINGREVISION_MIDDLE = 2;
	public const int CORNERINGREVISION_HIGH = 3;
	public const int CORNERINGREVISION_TOP = 4;
	public const int CORNERINGREVISION_END = 5;
	public const float COMPETESLOW_REVISION = 0.9f;
	public const int STARTDASH_LENGTH = 40;
	public const int BSMOKE_RATIO = 25;
	//メンバーのstate_
	public const int STATE_NORMAL = 0;//待機
	public const int STATE_HIDE = 1;//工房へ
	public const int STATE_WORK = 2;//修理や改造中
	public const int STATE_IDLE = 3;//一定時間工房へ行ってない
	public const int STATE_ERASE = 4;//削除
	/// <summary>
	/// Values for dir_ in clockwise order, so opposite directions always differ by exactly 2.
	/// SCR_ROTATE tests for that gap to detect a U-turn, and SCR_VISIT uses (d + 2) % 4 to face the
	/// opposite way.
	/// </summary>
	public const int FUKIDASHI_HEIGHT = 2;
	public const int DIR_UP = 0;
	public const int DIR_RIGHT = 1;
	public const int DIR_DOWN = 2;
	public const int DIR_LEFT = 3;
	/// <summary>
	/// Command codes stored in element 0 of each script_ entry and dispatched by Script. Several
	/// also serve as plain numbers inside Script: SCR_STUDY as a save slot index, SCR_HEAP_UP as
	/// 10, SCR_HEAL as 11 and SCR_MOVE as 0. Changing a code therefore also changes that
	/// arithmetic.
	/// </summary>
	public const int SCR_MOVE = 0;//x,y,d
	public const int SCR_MOVE_STEP = 1;//x,y,d
	public const int SCR_MOVE_ROUTE = 2;//x,y,d
	public const int SCR_ROTATE = 3;
	public const int SCR_STATE = 4;
	public const int SCR_REMOVE = 5;
	public const int SCR_WAIT = 6;
	public const int SCR_FUKIDASHI = 7;
	public const int SCR_VISIT = 8;
	public const int SCR_VISIT_READY = 9;
	public const int SCR_HEAP_UP = 10;
	public const int SCR_HEAL = 11;
	public const int SCR_STUDY = 12;
	public const int SCR_CONSTRUCTION = 13;
	public const int SCR_CHINDON = 14;
	public const float BASE_SPEED = 2.23f;//白線走行時最高速度
	public const float DEFAULT_SPEED = 2.23f;//地面走行時最高速度
	public const int ADRENERGIC_LENGTH = 15;//アドレナリン表記制限
	public const int ADRENERGIC_WAIT = 100;//表記待ち時間
	public const int ESCAPE_LENGTH = 15;//逃げ表記制限
	public const int ESCAPE_WAIT = 100;//逃げ待ち時間
	public const int SIDEBYSIDE_BONUS = 100;//並走ボーナス値
	public int fuelSpeckRatio_ = 100;
	public const float STEERING_ANGLE_MAX = 16f;
	public const int CORNERSPEED_AURA = 0;
	public const int CORNERSPEED_NITRO = 1;
	public const int CORNERSPEED_FLY = 2;
	public const int CORNERSPEED_CORNER = 3;
	public const int CORNERSPEED_AERO = 4;
	public const int GEARP_ACCEL=0;
	public const int GEARP_SPEED=1;
	/// <summary>
	/// Evaluates once at type load to about 33.54 / 2.23, which is roughly 15.04.
	/// </summary>
	public static float ONESTEP_MOVE_FRAMES = FastMath.Sqrt(1125) / BASE_SPEED;
	/// <summary>
	/// Nine rows for gears 0 to 8. The last row has NaN in the speed column instead of a cap.
	/// </summary>
	public static float[][]GEARTABLE = new float[][]{
		// 係数,Max速度
		new float[]{0.600F,  3},//0
		new float[]{0.300F,  5},//1
		new float[]{0.080F,  7},//2
		new float[]{0.015F, 10},//3
		new float[]{0.010F, 13},//4
		new float[]{0.008F, 16},//5
		new float[]{0.006F, 19},//6
		new float[]{0.004F, 22},//7
		new float[]{0.002F, float.NaN},//8
	};
	private static byte[] IGNRBGN = new byte[]{73, 71, 78, 82, 66, 71, 78};
	private static byte[] IGNREND = new byte[]{73, 71, 78, 82, 69, 78, 68};

	/// <summary>
	/// Static and shared by every Human. Each constructor reassigns them from the singletons, so
	/// the latest construction wins.
	/// </summary>
	static AppData apdat_;
	static Canvas canvas_;

	public bool debug_;

	public int id_;
	public int characterIndex_;

	public int type_;//0:人間　1：車
	/// <summary>
	/// A 10 by 12 table allocated per instance at field initialisation.
	/// </summary>
	public int[][] paintInfo_ = JTool.MakeArray<int[][]>(10, 12);
	public float x_, y_, h_, vx_, vy_, nvx_, nvy_;
	public float lastAttentionPosition_ = float.NaN;
	public int dir_;
	public int delayDir_;
	public int delayDirCount_;
	public int frame_;//カウンタ
	/// <summary>
	/// Holds 28 entries, the same length as speck_.
	/// </summary>
	public int[] aubPoints_ = new int[28];//AUB進んだトコ
	public float[] centerLinePosition_ = new float[2];
	public int flag_;
	public int headDir_;//顔の向き
	public int team_;
	public int color_;//旗の色
	public int belong_;//所有者のid
	public int dataRank_;//結果から判定した本当の順位
	/// <summary>
	/// Starts at -1 in _setup.
	/// </summary>
	public int rank_;// 順位 -1:ビリ 0:すでにワープ
	public int showRankWait_;
	public bool goal_;//ゴールしたかどうか
	public bool goalReserve_;//ピットインした
	public int goalFrame_;
	public int goalTime_;
	public float goalCamX_;
	public float goalCamY_;
	public float goalX_;
	public float goalY_;
	public bool blowSpin_;
	public int blowTime_;
	public int blowScale_;
	public int blow_;
	public int jump_;
	public BspKey bspKey_;

	public int acquireExpTotal_;
	public int acquireExp_;
	public int acquireExpAdd_;
	public int acquireExpFrame_;
	public int acquireExpValue_;
	public int acquireExpLast_;
	public int circleTime_;
	public int[][] acquireExpCount_;
	public int acquireExpHitCarWait_;
	public int acquireExpHitCarCount_;
	public int acquireExpHitObjWait_;
	public int acquireExpHitObjCount_;
	public int acquireCornerFailed_;
	public int attention_;
	public int attentionAdd_;
	public int attentionFrame_;
	public int startFrames_;
	public int rocketFrame_;
	public int rocketRatio_;
	public float rankDiffRevision_;
	public int rankDifRevChange_;
	public float betweenRevision_;
	public int betweenDistance_;
	public float startRevision_;
	public float learningRevision_;
	public bool isWind_;
	public int windFrame_;
	public int windEndFrame_;
	public int windLoopFrame_;

	/// <summary>
	/// Element 0 is the strong attack and element 1 the weak one.
	/// </summary>
	public int[] shots_;//0:強攻撃,1:弱攻撃
	public bool shooting_;

	public int corneringRevision_;
	public bool startCornering_;

	public int competeFrame_;
	public int competeSlow_;
	
	public int drawX_, drawY_;//表示座標用のｘｘ
	public int[] lastOnMapChip_;//最終オンマップチップ

	public bool draw_;

	public Character driver_;//運転手
	public Group group_;

	public float rotate_;
	public float oldRapid_;
	public float rapid_;
	public float baseMaxRapid_;
	public Car car_;
	public int analyze_;
	public int oldAnalyzeDurability_;
	public int aubFrame_;
	public int aubFrameLength_;
	public int downForce_;
	public Human frontCar_;
	public Human backCar_;
	public int startDashFrame_;
	public bool startStraight_;
	public int grid_;
	public int targetSection_;
	public int targetSectionInLine_;
	public int targetSectionClipLine_;
	public int targetSectionOutLine_;
	public int targetSectionInLineBase_;
	public int targetSectionClipLineBase_;
	public int targetSectionOutLineBase_;
	public int smokeFrame_;
	public int geoFrame_;
	public int breakFrame_;
	public float accel_;
	public bool drift_;
	public int driftFrame_;
	public int driftDelay_;
	public float driftRotate_;
	public int driftSection_;
	public int cattleMutilation_;
	public RaceForm.Cow cow_;
	//スクリプト
	public Vector route_;
	/// <summary>
	/// Holds one of the STATE_* values. Script's SCR_STATE can set it either through ChangeState or
	/// directly.
	/// </summary>
	public int state_;
	public int fukidashiTime_;
	public int fukidashiTimeMax_;
	public int fukidashiNo_;
	public int fukidashiDelay_;
	public int fukidashiArg_;
	public int drawFukidashiTime_;
	public int drawFukidashiTimeMax_;
	public int drawFukidashiNo_;
	public int drawFukidashiArg_;
	/// <summary>
	/// FIFO of int[] commands. Element 0 is the running command, and its later elements are mutated
	/// in place as progress counters.
	/// </summary>
	public Vector script_;
	private int overwriteSeb_;
	/// <summary>
	/// Set to 1 while Script runs a command and back to -1 afterwards.
	/// </summary>
	private int insertScriptIndex_;

	//座標を作るキュー
	private int positionCheckIndex_;
	private int positionCheckListNum_;
	/// <summary>
	/// Ring buffers: each *Index_ is the next slot to write, and each *ListNum_ counts valid slots,
	/// capped at the array length.
	/// </summary>
	private float[][] positionCheckList_;
	private int positionIndex_;
	private int positionListNum_;
	private float[][] positionList_;
	private int rotateIndex_;
	private int rotateListNum_;
	private float[][] rotateList_;

	//描画
	public int paintNum_;
	public int paintCalcOffsetX_;
	public int paintCalcOffsetY_;
	public int headCenterX_, headCenterU_, headTopY_, headTopV_;

	/// <summary>
	/// Holds the lap time.
	/// </summary>
	public long[] lapTime_;
	public int thisLap_;
	public bool startLine_;
	public bool measureTime_;
	public float movingLine_;
	public float movingPosition_;
	public float movingTotalPosition_;
	public int checkPoint_;
	public int checkPointLoop_;
	public Vector3D courseNormal_;
	public float attentionPosition_;
	public int changeLine_;
	public int changeLineTime_;
	public Human passCar_;
	public Human tackleCar_;
	public int tackleCount_;
	public int tackleWait_;
	public int tackleFinWait_;
	public int tackleSlowWait_;
	public int tacklePutCount_;
	public int changeLineWait_;
	public float lapTotalMovePosition_;
	public int turboFrame_;
	public int turboRatio_;
	public float nitroConsume_, nitroBuffer_;
	public int nitroPower_;
	public int nitroFrame_;
	public int nitroIgnitionFrame_;
	public int nitroIgnitionPower_;
	public int nitroResidualLength_;
	public int nitroResidualFrame_;
	public bool nitroSwitch_;
	public bool nitroSwitchFrame_;
	public float nitroBoostRotate_;
	public int nitroBoostDir_;
	public bool brakeLamp_;
	public int brakeLampFrame_;
	public int destroyRank_;
	public bool destroy_;
	public int destroyFrame_;
	public float damage_;
	public int orgDurability_;
	public int auraFrame_;
	public int workerControlCount_;
	public int aubTotal_;
	public bool lamp_;
	public bool lastSpurt_;
	public bool startStriaght_;
	public int hitSeFrame_;
	public float gridDashRatio_;
	/// <summary>
	/// Allocated only for TYPE_CHINDON in _setup; null for every other type.
	/// </summary>
	public List<int[]> chindonFootPrint_;
	public int trackOffset_;
	public int chindonNumber_;
	public int chindonReadCnt_;
	public int chindonPlayCnt_;
	public int chindonTalkCnt_;
	public bool chindonCmEnd_;
	public bool chindonEnter_;
	public int adrenergicWait_;
	public int adrenergicBoost_;
	public int escapeWait_;
	public int escapeBoost_;
	public float sideBySideFrame_;
	public float sideBySidePower_;
	public int sideBySideBonus_;//並走数
	public Human sideBySideTarget_;
	public float aroundSideBySideBonus_;
	public int aroundSideBySideFrame_;
	public int irregularWait_;
	public int irregularCount_;
	public int gear_;
	public float exVX_;
	public float exVY_;
	public float exSlipstream_;
	public float oldX_;
	public float oldY_;
	public float oldVX_;
	public float oldVY_;
	public float oldPaintX_;
	public float oldPaintY_;
	/// <summary>
	/// Holds 28 stats filled by SetCar. Stat 26 accumulates part weights, and stats 22, 23 and 25
	/// are held at 1 or more.
	/// </summary>
	public int[] speck_;
	public int[] partsPerformances_;
	public Vector analysisPoints_;
	/// <summary>
	/// Indexed aura, nitro, fly, corner level 0 to 4, switch 0 or 1, then course node. Only corner
	/// nodes are given values by ResetCornerSpeed.
	/// </summary>
	public float[][][][][][] cornerNodeMaxSpeed_;
	public int acquireCasketFrame_;
	public Building carpenterOffice_;
	public float kersBuffer_;
	public int kersFrame_;
	public bool useKers_;
	public float chargeKers_;
	public int kersBrake_;
	public bool userBrake_, checkBrake_;
	public int checkBrakeFrame_;

	/// <summary>
	/// Runs only _init, so script_, positionList_ and rotateList_ stay null. Script and
	/// RecordPosition need the two-argument constructor.
	/// </summary>
	public Human() {
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		_init();
	}
	public Human(int type, int charaIndex) {
		apdat_ = AppData.GetInstance();
		canvas_ = Canvas.GetInstance();
		_init(type, charaIndex);
	}
	/// <summary>
	/// Uses -1 as a "none" marker for the speech-bubble numbers, the script insert index, the goal
	/// time and the data rank. Gear starts at 1, not 0.
	/// </summary>
	private void _init() {
		overwriteSeb_ = -1;
		fukidashiNo_ = -1;
		drawFukidashiNo_ = -1;
		insertScriptIndex_ = -1;
		driver_ = null;
		goalTime_ = -1;
		dataRank_ = -1;
		courseNormal_ = new Vector3D();
		gear_ = 1;
	}
	/// <summary>
	/// _setup must run last because it branches on type_ and reads dir_ and apdat_.mapRace_.
	/// </summary>
	private void _init(int type, int charaIndex) {
		_init();

		//記録の保存用ID
		if (apdat_.save_ != null) {
			// Save slot Human.SCR_STUDY holds a running id counter. This instance takes the
			// counter's current value, then the loop advances the stored counter, wrapping modulo
			// int.MaxValue, until the value matches no id in allHumans_. For example, with the
			// counter at 5 and existing ids 6 and 7, id_ becomes 5 and the counter ends at 8. The
			// id is skipped when there is no save.
			id_ = apdat_.save_.ints[Human.SCR_STUDY];
			while (true) {
				apdat_.save_.ints[Human.SCR_STUDY] = (apdat_.save_.ints[Human.SCR_STUDY] + 1) % int.MaxValue;
				bool check = true;
				for (int i = 0;i < apdat_.allHumans_.Size() && check;i++) {
					Human h = (Human)apdat_.allHumans_.ElementAt(i);
					if (h.id_ == apdat_.save_.ints[Human.SCR_STUDY]) {
						check = false;
					}
				}
				if (check) {
					break;
				}
			}
		}

		characterIndex_ = charaIndex;
		fukidashiNo_ = -1;
		drawFukidashiNo_ = -1;
		type_ = type;
		overwriteSeb_ = -1;
		// Starts facing DIR_DOWN.
		dir_ = 2;
		script_ = new Vector();
		insertScriptIndex_ = -1;
		headDir_ = -1;
		dataRank_ = -1;
		driftSection_ = -1;
		sideBySideFrame_ = 0;
		sideBySideBonus_ = 0;
		aroundSideBySideFrame_ = 0;
		aroundSideBySideBonus_ = 0;
		isWind_ = false;
		windFrame_ = -1;
		windEndFrame_ = -1;
		windLoopFrame_ = -1;
		corneringRevision_ = CORNERINGREVISION_NONE;
		ChangeState(STATE_NORMAL);
		_setup();
	}
	/// <summary>
	/// Call after driver_ and team_ are set, because both steer the stat totals. speck_ is rebuilt
	/// from scratch on every call.
	/// </summary>
	public void SetCar(Car car, EntryData entry = null) {
		Character d = driver_;
		speck_ = new int[28];
		for (int i = 0; i < speck_.Length; i++) {
			speck_[i] = car.GetSpeck(i, false, true);
		}
		if (entry != null && team_ != 0) {
			CircuitData cir = entry.GetCircuit(-1);
		}
		//{耐久,重量,エンジン,トルク,スラスト,
		int[] perfs = car.GetPartsPerformance(d);
		// Copies into a new array, so partsPerformances_ is not the array the car returned.
		partsPerformances_ = new int[perfs.Length];
		JSystem.Arraycopy(perfs, 0, partsPerformances_, 0, perfs.Length);
		// Each performance maps to a stat index through column 2 of PartsData.PERPARAMS, with -1
		// meaning no stat. For a team of type 0, performances whose column 4 is 0 are skipped,
		// unless the entry has type 2. A stat flagged 1024 is replaced by a positive performance;
		// otherwise the performance is added.
		for (int i = 0; i < perfs.Length; i++) {
			int spk = PartsData.PERPARAMS[i][2];
			if(!(entry != null && entry.type_ == 2) &&
				(team_ != 0 && apdat_.teamData_[team_].type_ == 0 && (PartsData.PERPARAMS[i][4] == 0))) {
				continue;
			}
			if (spk != -1) {
				if (BitUtil.Check(CarData.SPECKPARAMS[spk][4], 1024) && perfs[i] > 0) {
					speck_[spk] = perfs[i];
				} else {
					speck_[spk] += perfs[i];
				}
			}
		}
		// The feature bonuses apply once per matching part and compound. For example, stat 9 at
		// 100 with a 10 percent bonus becomes 110 after one part and 121 after two, with integer
		// truncation each time.
		for (int i = 0; i < car.parts_.Length; i++) {
			Parts p = car.parts_[i];
			if (p == null) { continue; }
			if (p.feature_ == 0) {
				speck_[9] += speck_[9] * apdat_.partsFeatureData_[0].value_ / 100;
			}
			if (p.feature_ == 1) {
				speck_[8] += speck_[8] * apdat_.partsFeatureData_[1].value_ / 100;
			}
			speck_[26] += p.GetWeight();
		}
		// Driver skills raise stats 15, 16 and 17 by the returned value as a percent, for example
		// 200 with a skill value of 15 becomes 230.
		if (d != null) {
			speck_[15] += speck_[15] * d.GetSkillValue(SkillData.Script.Guard, true) / 100;
			speck_[16] += speck_[16] * d.GetSkillValue(SkillData.Script.SlipStream, true) / 100;
			speck_[17] += speck_[17] * d.GetSkillValue(SkillData.Script.StartDash, true) / 100;
		}
		speck_[22] = AppData.ClampMin(speck_[22], 1);
		speck_[23] = AppData.ClampMin(speck_[23], 1);
		speck_[25] = AppData.ClampMin(speck_[25], 1);
		car_ = car;
		// Read only after speck_ and car_ are in place.
		baseMaxRapid_ = GetMaxRapid(false);
		orgDurability_ = car.durability_;
		oldAnalyzeDurability_ = car.durability_;
	}
	/// <summary>
	/// Restarts the position history so it holds only the new point, and aligns oldX_ and oldY_ so
	/// no stale movement is carried over.
	/// </summary>
	public void SetPosition(float x, float y, int dir) {
		x_ = x;
		y_ = y;
		dir_ = dir;
		oldX_ = x_;
		oldY_ = y_;
		delayDir_ = dir_;
		delayDirCount_ = 0;
		positionIndex_ = positionListNum_ = 0;
		RecordPosition();
		UpdateMovingPosition();
	}
	private void _setup() {
		// A vehicle keeps only its latest position; other types keep their last four.
		if (type_ == TYPE_VEHICLE) {
			positionList_ = JTool.MakeArray<float[][]>(1, 2);
		} else {
			positionList_ = JTool.MakeArray<float[][]>(4, 2);
		}
		if (type_ == TYPE_CHINDON) {
			chindonFootPrint_ = new List<int[]>();
		}
		positionIndex_ = positionListNum_ = 0;
		RecordPosition();

		rotateList_ = JTool.MakeArray<float[][]>(10, 2);
		rotateIndex_ = rotateListNum_ = 0;

		rank_ = -1;

		targetSection_ = 0;
		route_ = new Vector();
		changeLine_ = -1;
		changeLineTime_ = 0;
		goal_ = false;
		goalReserve_ = false;
		delayDir_ = dir_;
		delayDirCount_ = 0;
		destroy_ = false;
		destroyFrame_ = 0;
		driftSection_ = -1;
		damage_ = 0;
		// Randomised per instance so objects do not all change lanes on the same frame.
		changeLineWait_ = main.Util.Random(20);
		betweenRevision_ = 1f;
		startRevision_ = 1f;
		startStraight_ = true;
		startCornering_ = true;
		cattleMutilation_ = 0;
		cow_ = null;
		if (apdat_.mapRace_ != null && type_ == TYPE_VEHICLE) {
			ResetCheckPosition();
		}
	}
	/// <summary>
	/// Fills every combination of aura, nitro, fly, corner level and switch with a per-node speed
	/// limit. Needs a current race map and a save selecting the entry. Each corner node is assumed
	/// to be followed by a straight node and then another corner node, since those two are cast
	/// directly.
	/// </summary>
	public void ResetCornerSpeed() {
		EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
		CircuitData cir = entry.GetCircuit(-1);
		cornerNodeMaxSpeed_ = JTool.MakeArray<float[][][][][][]>(2, 2, 2, 5, 2, apdat_.mapRace_.course_.Length);
		for (int i = 0; i < 2; i++) {//オーラ
			for (int j = 0; j < 2; j++) {//ニトロ
				for (int k = 0; k < 2; k++) {//飛行
					for (int l = 0; l < 5; l++) {//カーブ強化 0～4
						for (int m = 0; m < 2; m++) {//スイッチ 0.1.2・・・(long=0/short=1)
							float[] speeds = GetCornerNodeMaxSpeedList(i == 1, j == 1, k == 1, l, m);
							for (int n = 0; n < apdat_.mapRace_.course_.Length; n++) {
								if (apdat_.mapRace_.course_[n].GetNodeType() != 1) {
									continue;
								}
								CornerNode cnN = (CornerNode)apdat_.mapRace_.course_[n];
								StraightNode snN1 = (StraightNode)apdat_.mapRace_.course_[(n + 1) % apdat_.mapRace_.course_.Length];
								CornerNode cnN2 = (CornerNode)apdat_.mapRace_.course_[(n + 2) % apdat_.mapRace_.course_.Length];
								float maxSteering = GetSteering(i == 1, j == 1, k == 1, l, m, cnN.roadType_);
								speeds[n] = CalcSpeed(cnN.bestCircleRad_, maxSteering);
								float nextSpeed = CalcSpeed(cnN2.bestCircleRad_, maxSteering);
								// No limit is needed when the following corner allows at least the
								// same speed.
								if (speeds[n] <= nextSpeed) {
									continue;
								}
								// Takes the exit point of this corner's circle and the entry point
								// of the next corner's circle, each offset by its radius along the
								// straight's normal.
								float nowX = cnN.bestCircleX_ + snN1.normal_.GetX() * cnN.bestCircleRad_;
								float nowY = cnN.bestCircleY_ + snN1.normal_.GetZ() * cnN.bestCircleRad_;
								float nextX = cnN2.bestCircleX_ + snN1.normal_.GetX() * cnN2.bestCircleRad_;
								float nextY = cnN2.bestCircleY_ + snN1.normal_.GetZ() * cnN2.bestCircleRad_;
								float mawariX = nextX - nowX;
								float mawariY = nextY - nowY;
								float mawariLen = FastMath.Sqrt(mawariX * mawariX + mawariY * mawariY);
								float[] rv = AppData.ROTATE8VECTOR[snN1.rotate_];
								float dp = KairoMath.DotProduct(nowX, nowY, nowX + rv[0], nowY + rv[1], nextX, nextY);
								// A negative dot product recomputes the limit with the radius
								// shrunk by that amount. The result is used only if it is at least
								// 10, and it only ever lowers the limit.
								if (dp < 0) {
									float speedDp = CalcSpeed(cnN.bestCircleRad_ + dp, maxSteering);
									if (speedDp >= 10f) {
										speeds[n] = AppData.ClampMax(speedDp, speeds[n]);
									}
								} else {
									// Simulates braking at 75 percent of GetBrake along the
									// straight, subtracting the current speed from the distance
									// each step. For example, with a length of 20, speed 12, next
									// speed 8 and brake 2, the remaining distance goes 20, then 8,
									// then -2. The speed is therefore lowered by 0.2 and retried
									// until positive distance remains. With a length of 30 it ends
									// at 8, so 12 is kept.
									float brake = GetBrake() * 0.75f;
									while (true) {
										float dy1 = mawariLen;
										float dy2 = speeds[n];
										while (mawariLen > 0f && dy2 > nextSpeed) {
											dy1 -= dy2;
											dy2 -= brake;
										}
										if (dy1 > 0) {
											break;
										}
										speeds[n] -= 0.2f;
									}
								}
							}
						}
					}
				}
			}
		}
	}

	private float  frameVecX_, frameVecY_;

	/// <summary>
	/// Writes x_ and y_ into the slot at positionIndex_, then advances the index modulo the buffer
	/// length; the count stops growing at the length. drawX_ and drawY_ truncate the raw position
	/// toward zero.
	/// </summary>
	public void RecordPosition() {
		positionList_[positionIndex_][0] = x_;
		positionList_[positionIndex_][1] = y_;
		positionListNum_++;
		if (positionListNum_ > positionList_.Length) {
			positionListNum_ = positionList_.Length;
		}
		positionIndex_ = (positionIndex_ + 1) % positionList_.Length;
		float xx = 0f, yy = 0f;
		for (int i = 0; i < positionListNum_; i++) {
			xx += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][0];
			yy += positionList_[(positionIndex_ + positionList_.Length - i - 1) % positionList_.Length][1];
		}
		if (positionListNum_ > 0) {
			xx /= positionListNum_;
			yy /= positionListNum_;
		}
		float max = 6f;
		if (type_ == TYPE_VEHICLE) {
			max = 100f;
		}
		float sa = xx - x_;
		if (sa < -max || max < sa ) {
			xx = x_;
		}
		float sa2 = yy - y_;
		if (sa2 < -max/2f || max / 2f < sa2) {
			yy = y_;
		}

		sa = xx - (int)xx;
		if (0.5 <= sa) {
			xx++;
		}
		if (sa <= -0.5) {
			xx--;
		}
		sa2 = yy - (int)yy;
		if (0.5 <= sa2) {
			yy++;
		}
		if (sa2 <= -0.5) {
			yy--;
		}
		drawX_ = (int)x_;
		drawY_ = (int)y_;
	}
	/// <summary>
	/// Runs once per tick. A command that completes is removed and the loop moves straight to the
	/// next; one that needs more time leaves the switch and exits the loop. Returns false only for
	/// SCR_REMOVE, or when a visited building lacks flag 16777216; the command is left queued in
	/// both cases.
	/// </summary>
	public bool Script() {
		while (script_.Size() > 0) {
			//0…移動命令
			//1…移動命令（直角）
			//2…移動命令（経路）
			//3…方向転換
			//4…ステート変更
			//5…マップから消して処理終了
			//6…待ち
			//7…Fukidashi
			//11…治療
			//12…勉強
			insertScriptIndex_ = 1;
			try {
				int[] scr = GetFirstScript();
				int type = scr[0];
				switch (scr[0]) {
					// For walking types, shifts each later SCR_MOVE target sideways from its
					// direction of travel, by 4 units in x and 2 in y per DIRECT4 step. The
					// previous target gets the same shift, so consecutive legs move together. The
					// entries in script_ are edited in place.
					case SCR_MOVE_ROUTE: MoveStart(scr[1], scr[2], scr[3], false, scr[4]); if (type_ == TYPE_HUMAN || type_ == TYPE_CARPENTER || type_ == TYPE_CHINDON) {
							int[] old = null;
							for (int j = 1; j < script_.Size(); j++) {
								scr = (int[])script_.ElementAt(j);
								if (scr[0] != SCR_MOVE) { continue; }
								float xx, yy;
								if (old == null) {
									xx = scr[1] - x_; yy = scr[2] - y_;
								} else {
									xx = scr[1] - old[1]; yy = scr[2] - old[2];
								}
								int dy = GetHumanDirect(xx, yy);
								xx = 2 * AppData.DIRECT4[(dy + 1) % 4][0] * 2;
								yy = 2 * AppData.DIRECT4[(dy + 1) % 4][1] * 1;
								scr[1] += (int)xx;
								scr[2] += (int)yy;
								if (old != null) {
									old[1] += (int)xx;
									old[2] += (int)yy;
								}
								old = scr;
							}
						}
						script_.RemoveElementAt(0); continue;
					case SCR_MOVE:
						// Move returning true means the target was reached.
						if (Move((int)scr[1], (int)scr[2], scr[3])) {
							script_.RemoveElementAt(0);
							continue;
						}
						break;
					case SCR_MOVE_STEP: {
							// scr[4] set to 1 forces q, set to -1 takes it from whether the object
							// faces left or right, and any other value clears it.
							var q = scr[4] == 1;
							if (scr[4] == -1) { q = dir_ == DIR_LEFT || dir_ == DIR_RIGHT; }
							AddMoveCommand((int)x_, (int)y_, scr[1], scr[2], scr[3], q);
							script_.RemoveElementAt(0);
						}
						continue;
					case SCR_STATE: if (scr[2] == 1) {
							ChangeState(scr[1]);
						} else {
							state_ = scr[1];
						}
						if (script_.Size() > 0) {
							script_.RemoveElementAt(0);
						}
						continue;
					case SCR_ROTATE:
						if (scr[2] > 0) {
							scr[2]--;
						} else {
							//転回する時は向きを90度回転させる。
							if (JMath.Abs(dir_ - scr[1]) == DIR_DOWN) {
								if (dir_ == DIR_DOWN || dir_ == DIR_UP) {
									dir_ = DIR_RIGHT;
								} else {
									dir_ = DIR_DOWN;
								}
								scr[2] = 1;
							} else {
								dir_ = scr[1];
								script_.RemoveElementAt(0);
								continue;
							}
						} break;
					case SCR_REMOVE:
						return false;
					case SCR_WAIT:
						// scr[1] is the remaining tick count, so a count of 1 or less finishes on
						// the first call. scr[2] set to 1 zeroes frame_ on every waiting tick.
						if (scr[2] == 1) {
							frame_ = 0;
						}
						scr[1]--;
						if (scr[1] <= 0) {
							script_.RemoveElementAt(0);
							continue;
						} break;
					case SCR_FUKIDASHI:
						SetFukidashi(scr[1], scr[2], scr[3], SCR_MOVE);
						script_.RemoveElementAt(0);
						continue;
					case SCR_VISIT_READY:
						//ディストリーム使ってるやつがいるかどうかのチェック
						bool destExist = false;
						// Cancels the whole script when the target cell has no chip, lacks flag
						// 8192, is under construction or upgrade, or already holds another object
						// running SCR_VISIT.
						MapChipF mc = (MapChipF)apdat_.mapFactory_.mapchips_[scr[2]][scr[1]][0];
						if (mc == null || !mc.Check(8192)) { destExist = true; } else {
							Building b = mc.GetBuilding();
							if (b.IsConstructing() || b.isUpgrade_) {
								destExist = true;
							}
						}
						for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
							Human h = (Human)apdat_.allHumans_.ElementAt(i);
							int[] scr2 = h.GetFirstScript();
							if (scr2 != null && scr2[0] == SCR_VISIT) {
								int[] xy = apdat_.mapFactory_.GetCellLocation((int)h.x_, (int)h.y_);
								if (xy[0] == scr[1] && xy[1] == scr[2]) {
									destExist = true;
								}
							}
						}
						if (destExist) {
							ClearScript();
							return true;
						}
						script_.RemoveElementAt(0);
						continue;
					case SCR_VISIT:
						// Uses the same abort test as SCR_VISIT_READY but on the building under
						// the object's own position. scr[1] counts elapsed ticks and scr[2] is the
						// duration.
						Building build = apdat_.mapFactory_.GetBuilding(x_, y_);
						if (build == null || !build.Check(8192) || build.IsConstructing() || build.isUpgrade_) {
							ClearScript();
							//強制ストップさせる
							return true;
						}
						if (!build.Check(16777216)) {
							return false;
						}
						ChipModel cm = build.model_;
						if (scr[1] == 0 && cm.id_ == 223) {
							scr[2] = 60;
							dir_ = (build.model_.GetRotateDirect(build.frame_) + 2) % 4;
						}
						scr[1]++;
						// At tick 40, when save slot 54 is 0, model 223 crops the building value
						// divided by 100 and rounded down to a multiple of 10, with a minimum of
						// 10. For example, 2550 becomes 20, and 500 becomes 10.
						if (cm.id_ == 223 && scr[1] == STARTDASH_LENGTH && apdat_.save_.ints[54] == 0) {
							build.CropMoney(AppData.ClampMin(build.GetValue(true, -1) / 100 / SCR_HEAP_UP * SCR_HEAP_UP, SCR_HEAP_UP));
						}
						if (scr[1] >= scr[2]) {
							script_.RemoveElementAt(0);
							continue;
						} break;
					case SCR_HEAP_UP: {
							if (scr[1] == 0) {
								Character crc = null;
								// On the first tick, raises the aura of the group's driver if it
								// is below level 4; otherwise the command is dropped. The bubble
								// shows at ticks 11, 31 and 51, and the command ends at tick 70.
								int g = apdat_.characters_[characterIndex_].GetGroup();
								if (g != -1) {
									Group gp = apdat_.groups_[g];
									crc = gp.GetDriver();
								}
								if (crc != null && crc.auraLevel_ < 4) {
									crc.PutAura(-1, false, 70);
								} else {
									script_.RemoveElementAt(0);
									continue;
								}
							}
							scr[1]++;
							if (scr[1] % 20 == SCR_HEAL) {
								SetFukidashi(43, SCR_HEAP_UP, SCR_MOVE, SCR_MOVE);
							}
							if (scr[1] >= 70) {
								script_.RemoveElementAt(0);
								continue;
							}
						} break;
					case SCR_HEAL: {
							scr[1]++;
							if (scr[1] == 22) {
								SetFukidashi(44, 20, SCR_MOVE, SCR_MOVE);
							}
							if (scr[1] == 70) {
								Character chara = GetCharacter();
								apdat_.AddEffectHeal(apdat_.groups_[chara.GetGroup()].GetDriverId());
							}
							// From tick 70 on, each tick adds 10 percent of the driver's missing
							// energy, at least 0.1, through a hundredths accumulator in scr[2].
							// For example, max 100 and energy 40 gives 600, so 6 energy with
							// remainder 0. After the energy is full, or scr[4] reaches twice the
							// max, scr[3] counts 10 more ticks before removal.
							if (scr[1] >= 70) {
								Character chara = GetCharacter();
								chara = apdat_.groups_[chara.GetGroup()].GetDriver();
								if (chara.GetEnergyMax() <= chara.energy_ || (4 < scr.Length && scr[4] >= chara.GetEnergyMax() * 2)) {
									if ((scr[3] += 1) >= SCR_HEAP_UP) {
										script_.RemoveElementAt(0);
										continue;
									}
								} else {
									//回復量が早送りしすぎると体力が合わなすぎる事が発覚したので永遠の修正
									scr[2] += AppData.ClampMin((chara.GetEnergyMax() - chara.energy_) * 100 / SCR_HEAP_UP, SCR_HEAP_UP);
									int diff = scr[2] / 100;
									scr[2] %= 100;
									chara.energy_ += diff;
									if (4 < scr.Length) {
										scr[4] += diff;
									}
								}
							}
						} break;
					case SCR_STUDY: {
							// The first tick computes the exp gain into scr[2] from the next-level
							// exp, scaled by Graph.Easing over the level. A character with no next
							// level (-1) drops the command at once.
							if (scr[1] == 0) {
								Character chara = GetCharacter();
								int levelMax = chara.GetNextExp();
								if (levelMax == -1) {
									script_.RemoveElementAt(0);
									continue;
								}
								scr[2] = levelMax * Graph.Easing(100, SCR_HEAP_UP, 98, chara.level_ - 1, 0) / 100;
							}
							scr[1]++;
							if (scr[1] == 1) {
								SetFukidashi(31, 50, SCR_MOVE, scr[2]);
							}
							// At tick 54, adds the exp and levels up while the exp covers the next
							// threshold, counting levels in scr[3]. With no level gained the
							// command ends here; otherwise it runs to tick 84 and pushes form 41
							// carrying the id and the level count.
							if (scr[1] == 54) {
								Character chara = GetCharacter();
								chara.exp_ += scr[2];
								while (chara.GetNextExp() != -1 && chara.exp_ >= chara.GetNextExp()) {
									chara.exp_ -= chara.GetNextExp();
									scr[3]++;
									chara.level_++;
								}
								if (scr[3] > 0) {
									SetFukidashi(32, 30, SCR_MOVE, SCR_MOVE);
								}
								if (scr[3] == 0) {
									script_.RemoveElementAt(0); continue;
								}
							}
							if (scr[1] >= 84) {
								Character chara = GetCharacter();
								if (scr[3] > 0) {
									SubForm f = new SubForm(41);
									f.ary1_ = new Vector();
									f.ary1_.AddElement(new int[] { chara.id_, scr[3] });
									apdat_.Push(f);
								}
								script_.RemoveElementAt(0);
								continue;
							}
						} break;
					case SCR_CONSTRUCTION:
						MapChipF tc;
						tc = (MapChipF)apdat_.mapFactory_.mapchips_[scr[2]][scr[1]][0];
						Building building = tc.GetBuilding();
						// Waits until the building at the cell is gone or no longer constructing
						// or upgrading.
						if (building == null || (!building.IsConstructing() && !building.isUpgrade_)) {
							script_.RemoveElementAt(0);
							continue;
						}
						break;
					case SCR_CHINDON: {
							dir_ = DIR_DOWN;
							scr[1]++;
							if (scr[1] >= scr[2]) {
								chindonPlayCnt_++;
								script_.RemoveElementAt(0);
								continue;
							}
						}
						break;
					default:
						script_.RemoveElementAt(0);
						continue;
				}
				// Reached only by commands still in progress, so the loop stops after one
				// unfinished command per call.
				break;
			} finally {
				insertScriptIndex_ = -1;
			}
		}
		return true;
	}
	public float GetBoundingCircleX() {
		return x_;
	}
	public float GetBoundingCircleY() {
		// The bounding circle is centred 6 less than y_ in the same x.
		return y_ - 6f;
	}

	map.Map.WallObject _collisionWall_HitWall;
	float _collisionWall_Length;
	Vector3D _collisionWall_hit = new Vector3D();
	public float[] hitLine_;
	int[] moveStart_tmp = new int[2];
	public float[] minCircle_ = new float[3];
	public float[] maxCircle_ = new float[3];
	public float[] thisCircle_ = new float[3];
	public Vector3D[] triangle_ = new Vector3D[3];
	float odx_, ody_, ovx_, ovy_;
	
}

}
