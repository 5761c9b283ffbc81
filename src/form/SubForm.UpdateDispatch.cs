/*
 * Runs one update step for a sub-form by sending it to the handler for its current type_ and
 * returning that handler's result: true keeps the form open, and the value of Pop() is returned
 * when it closes. A few simple types (sharing, fame screens, hint pages) are handled inline.
 * Nearby helpers carry out shop purchases and their reversal against apdat_ and the shop tables.
 * They also keep select_ and scrollValue_ consistent for scrolling lists, register scroll touch
 * areas, and build the menu list. The ad-watching flow reuses the form across frames through
 * processStep_ and dialog_.
 */
using System;
using UnityEngine;

using kairo.unity;
using kairo.unity.ui;
using kairo.unity.surface;
using surface;
using kairo.unity.form;

using data;
using game;
using system.form;
using java.lang;
using java.util;
using Random = java.util.Random;
using kairo.unity.system;
using kairo;
using system.tapjoy;
using system.tapjoy.ui;
using analytics;

namespace form
{
	//------------------------------------------------------------------------------
	//	サブフォーム
	//------------------------------------------------------------------------------
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//--------------------------------------------------------------------------
		//	更新状態更新
		//--------------------------------------------------------------------------
		private bool _update()
		{
			//ゲーム中
			if ( type_ == TYPE_DIALOG || type_ == TYPE_UI_BUILD )
			{
				// The checks run in order and the first matching type returns, so a type listed in
				// two places would only reach the earlier handler; several types share one
				// handler, such as the dialog and UI-build pair here.
				return TYPE_DIALOG_Update();
			}
			//メインメニュー
			if ( type_ == TYPE_MAIN_MENU )
			{
				return TYPE_MAIN_MENU_Update();
			}
			//レースメニュー
			if ( type_ == TYPE_RACE_MENU )
			{
				return TYPE_RACE_MENU_Update();
			}
			//事務所メニュー
			if ( type_ == TYPE_OFFICE_MENU )
			{
				return TYPE_OFFICE_MENU_Update();
			}
			//Ｆ１メニュー
			if ( type_ == TYPE_GRANDPRIX_MENU )
			{
				return TYPE_GRANDPRIX_MENU_Update();
			}
			//システムメニュー
			if ( type_ == TYPE_SYSTEM_MENU )
			{
				return TYPE_SYSTEM_MENU_Update();
			}
			//チームメンバー
			if ( type_ == TYPE_MEMBER_MENU )
			{
				return TYPE_MEMBER_MENU_Update();
			}
			//機体整備
			if ( type_ == TYPE_MACINE_MENU )
			{
				return TYPE_MACINE_MENU_Update();
			}
			//コンピュータメニュー
			if ( type_ == TYPE_TALENT_MENU )
			{
				return TYPE_TALENT_MENU_Update();
			}
			//チーム情報
			if ( type_ == TYPE_TEAMINFO )
			{
				return TYPE_TEAMINFO_Update();
			}
			//セーブメニュー
			if ( type_ == TYPE_SAVE_MENU )
			{
				return TYPE_SAVE_MENU_Update();
			}
			//会話モード中
			if ( type_ == TYPE_TALK )
			{
				return TYPE_TALK_Update();
			}
			//スカウトマシン製作
			if ( type_ == TYPE_CREATE_CAR )
			{
				return TYPE_CREATE_CAR_Update();
			}
			//事象発生画面
			if ( type_ == TYPE_EVENT )
			{
				return TYPE_EVENT_Update();
			}
			//勧告
			if ( type_ == TYPE_LAYOFF )
			{
				return TYPE_LAYOFF_Update();
			}
			//チーム情報
			if ( type_ == TYPE_GROUPINFO )
			{
				return TYPE_GROUPINFO_Update();
			}
			//各種設定
			if ( type_ == TYPE_SETUP )
			{
				return TYPE_SETUP_Update();
			}
			//アイテム取得画面
			if ( type_ == TYPE_GETITEM || type_ == TYPE_NEW_ENTRY )
			{
				return TYPE_GETITEM_Update();
			}
			//ゲームコンフィグ
			if ( type_ == TYPE_CONFIG )
			{
				return TYPE_CONFIG_Update();
			}
			//カレンダー
			if ( type_ == TYPE_CALENDAR )
			{
				// The calendar type needs no per-frame work and simply stays open.
				return true;
			}
			//セーブ
			if ( type_ == TYPE_SAVE )
			{
				return TYPE_SAVE_Update();
			}
			//新聞
			if ( type_ == TYPE_NEWS )
			{
				return TYPE_NEWS_Update();
			}
			//ウェイト
			if ( type_ == TYPE_WAIT )
			{
				return TYPE_WAIT_Update();
			}
			//ポイント消化方法選択
			if ( type_ == TYPE_CLEARPOINT )
			{
				return TYPE_CLEARPOINT_Update();
			}
			//ガレージ画面
			if ( type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT )
			{
				return TYPE_GARAGE_Update();
			}
			//駐車場画面
			if ( type_ == TYPE_PARKING_SELECT )
			{
				return TYPE_PARKING_SELECT_Update();
			}
			//チーム作成
			if ( type_ == TYPE_MAKE_TEAM )
			{
				return TYPE_MAKE_TEAM_Update();
			}
			//レース出陣確認画面
			if ( type_ == TYPE_RACE_READY || type_ == TYPE_CREATE_READY || type_ == TYPE_RACE_READY_RETRY )
			{
				return TYPE_RACE_READY_Update();
			}
			//エントリー画面
			if ( type_ == TYPE_ENTRY_RACE || type_ == TYPE_ENTRY_GRANDPRIX || type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE || type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE )
			{
				return TYPE_ENTRY_RACE_Update();
			}
			//車体修理画面
			if ( type_ == TYPE_REPAIR_CAR )
			{
				return TYPE_REPAIR_CAR_Update();
			}
			//トレーニング
			if ( type_ == TYPE_TRAINING || type_ == TYPE_LEVELUP )
			{
				return TYPE_TRAINING_Update();
			}
			//再契約
			if ( type_ == TYPE_RECONTRACT )
			{
				return TYPE_RECONTRACT_Update();
			}
			//契約
			if ( type_ == TYPE_OFFER )
			{
				return TYPE_OFFER_Update();
			}
			//ドライバー契約
			if ( type_ == TYPE_MEMBER )
			{
				return TYPE_MEMBER_Update();
			}
			//キャラ用ツール使用
			if ( type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL )
			{
				return TYPE_USE_TOOL_CHARA_Update();
			}
			//メンバー一覧
			if ( type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST || type_ == TYPE_MEC_TRAINING_MEMBER || type_ == TYPE_ASSIGN_CHANGE )
			{
				return TYPE_MEMBERLIST_Update();
			}
			//スポンサー契約
			if ( type_ == TYPE_SPONSOR_CONTRACT )
			{
				return TYPE_SPONSOR_CONTRACT_Update();
			}
			//スポンサー再契約
			if ( type_ == TYPE_SPONSOR_INFO )
			{
				return TYPE_SPONSOR_INFO_Update();
			}
			//サーキット情報
			if ( type_ == TYPE_CIRCUIT_INFO )
			{
				return TYPE_CIRCUIT_INFO_Update();
			}
			//研究所
			if ( type_ == TYPE_LABORATORY )
			{
				return TYPE_LABORATORY_Update();
			}
			//社内ツール
			if ( type_ == TYPE_TUNE_PARTS_LIST )
			{
				return TYPE_TUNE_PARTS_LIST_Update();
			}
			//社内ツールマシンチューニング
			if ( type_ == TYPE_TUNE_MACHINE_LIST )
			{
				return TYPE_TUNE_MACHINE_LIST_Update();
			}
			//パーツ開発・車体開発・チューンアップリスト
			if ( type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_DEVCAR_GROUP || type_ == TYPE_TUNEUP_GROUP || type_ == TYPE_EVOLUTION_GROUP || type_ == TYPE_ANALYSIS_GROUP )
			{
				return TYPE_RESEARCH_GROUP_Update();
			}
			//レース対策
			if ( type_ == TYPE_RACE_GROUP )
			{
				return TYPE_RACE_GROUP_Update();
			}
			//スタッフ編成
			if ( type_ == TYPE_EMPROY_GROUP )
			{
				return TYPE_EMPROY_GROUP_Update();
			}
			//スポンサー契約確認
			if ( type_ == TYPE_SPONSOR_PAY )
			{
				return TYPE_SPONSOR_PAY_Update();
			}
			//開発したマシン一覧表示
			if ( type_ == TYPE_DEVELOPED_MACHINE )
			{
				return TYPE_DEVELOPED_MACHINE_Update();
			}
			//チューンアップ・チューンアップ取り付け
			if ( type_ == TYPE_TUNEUPD_PARTS || type_ == TYPE_TUNEUPD_MACHINE )
			{
				return TYPE_TUNEUPD_PARTS_Update();
			}
			//チューンアップ終了
			if ( type_ == TYPE_UPGRADE_FINISH )
			{
				return TYPE_UPGRADE_FINISH_Update();
			}
			//パーツ解析要求
			if ( type_ == TYPE_ANALYSIS )
			{
				return TYPE_ANALYSIS_Update();
			}
			//パーツ合成：パーツ選択
			if ( type_ == TYPE_COMPOSE_PARTS_SELECT )
			{
				return TYPE_COMPOSE_PARTS_SELECT_Update();
			}
			//パーツ合成：素材選択
			if ( type_ == TYPE_COMPOSE_MATERIAL )
			{
				return TYPE_COMPOSE_MATERIAL_Update();
			}
			//パーツ合成確認
			if ( type_ == TYPE_COMPOSE_EXECUTE )
			{
				return TYPE_COMPOSE_EXECUTE_Update();
			}
			//パーツ取り付け
			if ( type_ == TYPE_EQUIP_PARTS )
			{
				return TYPE_EQUIP_PARTS_Update();
			}
			//ヘッドパーツ取り付け確認
			if ( type_ == TYPE_HEAD_SELECT )
			{
				return TYPE_HEAD_SELECT_Update();
			}
			//チューンアップ作成状況
			if ( type_ == TYPE_BUILD_INFO )
			{
				return TYPE_BUILD_INFO_Update();
			}
			//各倉庫
			if ( type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT )
			{
				return TYPE_STORE_Update();
			}
			//パーツ取り付け確認
			if ( type_ == TYPE_BUILD )
			{
				return TYPE_BUILD_Update();
			}
			//プレゼント・在籍記念品
			if ( type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT )
			{
				return TYPE_GIFT_Update();
			}
			//ショップ
			if ( type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP )
			{
				return TYPE_CAR_SHOP_Update();
			}
			//フレンド招待
			if ( type_ == TYPE_FRIEND_INVITE )
			{
				return TYPE_FRIEND_INVITE_Update();
			}
			//ガチャ
			if ( type_ == TYPE_LOTTERY )
			{
				return TYPE_LOTTERY_Update();
			}
			//車庫リスト
			if ( type_ == TYPE_GARAGE_LIST )
			{
				return TYPE_GARAGE_LIST_Update();
			}
			//外観デザイン：デザイナー選択
			if ( type_ == TYPE_DESIGNER_SELECT || type_ == TYPE_DESIGN || type_ == TYPE_DESIGN_CUSTOM )
			{
				return TYPE_DESIGNER_SELECT_Update();
			}
			//外観デザイン
			if ( type_ == TYPE_DESIGN_STYLE || type_ == TYPE_DESIGN_COLOR || type_ == TYPE_DESIGN_CUSTOM_SELECT )
			{
				return TYPE_DESIGN_Update();
			}
			//ニトロ充填
			if ( type_ == TYPE_NITRO_CHARGE )
			{
				return TYPE_NITRO_CHARGE_Update();
			}
			//技術
			if ( type_ == TYPE_TECHNOLOGY )
			{
				return TYPE_TECHNOLOGY_Update();
			}
			//技術レベルアップ
			if ( type_ == TYPE_TECHNOLOGY_LVUP )
			{
				return TYPE_TECHNOLOGY_LVUP_Update();
			}
			//入団記念品受け取り
			if ( type_ == TYPE_PRESENT )
			{
				return TYPE_PRESENT_Update();
			}
			//マシン適正トレーニング：メカ選択
			if ( type_ == TYPE_MEC_TRAINING_PLAN )
			{
				return TYPE_MEC_TRAINING_PLAN_Update();
			}
			//マシン適正トレーニング：実行
			if ( type_ == TYPE_MEC_TRAINING_SELECT )
			{
				// This step has no update logic and stays open until something else closes it.
				return true;
			}
			//マシン適正トレーニング：経過表示
			if ( type_ == TYPE_MEC_TRAINING_RESULT )
			{
				return TYPE_MEC_TRAINING_RESULT_Update();
			}
			//スキルレベルアップ
			if (type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO)
			{
				return TYPE_LVUP_SKILL_SELECT_Update();
			}
			//スキルレベルアップ
			if (type_ == TYPE_LVUP_SKILL)
			{
				return TYPE_LVUP_SKILL_Update();
			}
			//パーツ情報
			if ( type_ == TYPE_PARTS_INFO )
			{
				return TYPE_PARTS_INFO_Update();
			}
			//ランクアップ
			if ( type_ == TYPE_RANKUP )
			{
				return TYPE_RANKUP_Update();
			}
			//エントリー済み一覧
			if ( type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST )
			{
				return TYPE_ENTRY_LIST_Update();
			}
			//審査
			if ( type_ == TYPE_LICENSE )
			{
				return TYPE_LICENSE_Update();
			}
			//ログインボーナス
			if ( type_ == TYPE_LOGIN_BONUS )
			{
				return TYPE_LOGIN_BONUS_Update();
			}
			//ログインニュース
			if ( type_ == TYPE_LOGIN_NEWS )
			{
				return TYPE_LOGIN_NEWS_Update();
			}
			//対人戦ログ
			if ( type_ == TYPE_MATCHRACE_LOG )
			{
				return TYPE_MATCHRACE_LOG_Update();
			}
			//対人戦結果
			if ( type_ == TYPE_MATCHRACE_RESULT )
			{
				return TYPE_MATCHRACE_RESULT_Update();
			}
			//ライバル戦結果
			if ( type_ == TYPE_RIVALRACE_RESULT )
			{
				return TYPE_RIVALRACE_RESULT_Update();
			}
			//マシンチューニング
			if ( type_ == TYPE_TUNE_MACHINE )
			{
				return TYPE_TUNE_MACHINE_Update();
			}
			//車体カラー選択
			if ( type_ == TYPE_CAR_COLOR_SELECT )
			{
				return TYPE_CAR_COLOR_SELECT_Update();
			}
			if ( type_ == TYPE_STATUS_HINT )
			{
				return TYPE_STATUS_HINT_Update();
			}
			//作成状況一覧
			if ( type_ == TYPE_BUILD_LIST )
			{
				return TYPE_BUILD_LIST_Update();
			}
			//ツール使用
			if ( type_ == TYPE_USE_TOOL )
			{
				return TYPE_USE_TOOL_Update();
			}
			//覚醒ウインドウ
			if ( type_ == TYPE_EVOLUTION_WINDOW )
			{
				return TYPE_EVOLUTION_WINDOW_Update();
			}
			//覚醒
			if ( type_ == TYPE_EVOLUTION )
			{
				return TYPE_EVOLUTION_Update();
			}
			//モデル情報
			if ( type_ == TYPE_MODELCAR_INFO )
			{
				return TYPE_MODELCAR_INFO_Update();
			}
			//オーナー情報
			if ( type_ == TYPE_OWNER_INFO )
			{
				return TYPE_OWNER_INFO_Update();
			}
			//オーナースキル
			if( type_ == TYPE_OWNER_SKILL )
			{
				return TYPE_OWNER_SKILL_Update();
			}
			//パーツレベルアップ
			if ( type_ == TYPE_BUILD_UPGRADE )
			{
				return TYPE_BUILD_UPGRADE_Update();
			}
			//技術レベルアップ
			if ( type_ == TYPE_TECH_UPGRADE )
			{
				return TYPE_TECH_UPGRADE_Update();
			}
			//ライセンス習得
			if ( type_ == TYPE_LICENSE_ACQUIRE )
			{
				return TYPE_LICENSE_ACQUIRE_Update();
			}
			//フレンドアバター取得
			if ( type_ == TYPE_FRIENDAUB_GET )
			{
				return TYPE_FRIENDAUB_GET_Update();
			}
			//フレンドアバター編集
			if ( type_ == TYPE_FRIENDAUB_EDIT )
			{
				return TYPE_FRIENDAUB_EDIT_Update();
			}
			//福引箱
			if ( type_ == TYPE_BOX_OPEN )
			{
				return TYPE_BOX_OPEN_Update();
			}
			//メダル購入補填
			if ( type_ == TYPE_COMPENSATION )
			{
				return TYPE_COMPENSATION_Update();
			}
			//Market記念品
			if ( type_ == TYPE_MARKET_NOTES )
			{
				return TYPE_MARKET_NOTES_Update();
			}
			// ビリング不具合による購入エラー
			if ( type_ == TYPE_BILLING_ERR )
			{
				return TYPE_BILLING_ERR_Update();
			}
			// 課金アイテム購入
			if ( type_ == TYPE_BUY_BILLING_ITEM )
			{
				return TYPE_BUY_BILLING_ITEM_Update();
			}
			// Market追加記念品
			if ( type_ == TYPE_RECEIVED_MARKET || type_ == TYPE_RECEIVED_INSTALLBONUS )
			{
				return TYPE_RECEIVED_MARKET_Update();
			}
			if ( type_ == TYPE_KIYAKU ) 
			{
				return TYPE_KIYAKU_Update();
			}
			if ( type_ == TYPE_MARKET_RIREKI ) 
			{
				return TYPE_MARKET_RIREKI_Update();
			}
			if (type_ == TYPE_CHINDON)
			{
				return TYPE_CHINDON_Update();
			}
			// Types from here on are handled inline in one else-if chain; any branch that does not
			// return falls through to the final return true.
			if ( type_ == TYPE_SHARE )
			{
				// frame_ only advances while thState_ is 0, so the exact check for 10 below fires
				// once, on the tenth counted frame.
				if( thState_ == 0 ){
					frame_++;
				}
				
				if ( frame_ == 10 ) {
					// The share text gets the player's friend id filled in through LT; the
					// callback runs only when sharing finishes and sets switch1_, which the next
					// block polls each frame.
					SNSShareUtil.ShareScreenshot(LT("「開幕!!パドックGP2」\nhttps://app.example/?gid=132&r=share\nでレースチームを運営しているよ。一緒に参戦しませんか～\nフレンドID: <0>\n#ゲームスタジオ", kairo.unity.system.KairoBase.GetInstance().GetFriendIdInt()), "", () => {
						switch1_ = true;
					});
				}
				
				if(switch1_){
					// Medals are granted only when GetShareMedals reports a positive count; the
					// time is written to save_.lngs[24] and saved before the form closes, while a
					// zero count closes the form without saving.
					int scount = apdat_.GetShareMedals();
					if(scount > 0){
						apdat_.ExecEvent(479, null, new int[]{scount});
						apdat_.save_.lngs[24] = main.AppData.GetTimeMillis();
						apdat_.AutoSave();
					}
					return Pop();
				}
			}
			else if ( type_ == TYPE_FAME_EXPLAIN )
			{
				if( textLay_ != null ){
					// limit is how far the text can scroll: content height minus visible height,
					// e.g. 500 and 320 give 180; with 0 or less, scrolling is skipped.
					int limit = textLay_.GetHeight() - textLay_.GetRenderingHeight();
					if( limit > 0 ){
						int sp = 18;
						int move = 0;
						if( canvas_.CheckKeyRepeat(MyCanvas.KEY_UP) ){
							move = -sp;
						}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_DOWN) ){
							move = sp;
						}
						// Each repeat of up or down moves 18 pixels, and the clamp keeps
						// scrollValue_ between 0 and limit.
						scrollValue_ = main.AppData.Clamp(scrollValue_ + move, 0, limit);
					}
				}
				if ( canvas_.CheckKeyPulse(MyCanvas.KEY_C) ){
					return Pop();
				}else if( apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}			
			}else if( type_ == TYPE_FAME_EVENT ){
				// Confirmation is ignored until frame 20, when switch1_ is set, so the celebration
				// cannot be skipped straight away.
				frame_++;
				if( frame_ == 20 ){
					switch1_ = true;
				}
				UpdateConfetti();
				// UpdateConfetti already ran for this frame before the confetti is created on
				// frame 1, so new confetti is first advanced on frame 2.
				if( frame_ == 1 ){
					CreateConfetti();
				}
				// Each ary2_ entry is {x, y, age}; age grows by one per frame and the entry is
				// dropped once age/2 reaches the animation's max frame, so each effect plays at
				// half speed; walking backwards keeps removal from skipping the next element.
				for( int i=ary2_.Size()-1; i>=0; i-- ){
					int[] rad = (int[])ary2_.ElementAt(i);
					rad[2]++;
					if( rad[2]/2 >= resEvents_[5].seb[1].GetMaxFrame() ){
						ary2_.RemoveElementAt(i);
					}
				}
				// Every fifth frame one new effect is placed at a random point in a 182 by 107
				// area; points within 25 pixels of (91, 82), i.e. wid/2 and hei-25, are rejected
				// and redrawn.
				if( frame_ % 5 == 0 ){
					while( true ){
						int wid = 182;
						int hei = 107;

						int x = main.Util.Random(wid);
						int y = main.Util.Random(hei);
						int dx = wid/2 - x;
						int dy = hei - 25 - y;
						if( (dx*dx + dy*dy) < (25*25) ) continue;

						ary2_.Add(new int[]{
							    x,
							    y,
							    0
						});
						break;
					}
				}
				if( switch1_ && canvas_.CheckKeyPulse(MyCanvas.KEY_C) ){
					CarData cd = car_.GetData();
					// A record built from car_ and chara_ is stored on the car's data before
					// closing.
					cd.fameRecord_ = new CarRecord( CarRecord.Type.Entry, car_, chara_ );
					return Pop();
				}
			}else if( type_ == TYPE_FAME_LIST ){
				if( apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}
			}else if( type_ == TYPE_LT_001 ){
				if( canvas_.CheckKeyPulse(MyCanvas.KEY_C) || apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}
			}else if( type_ == TYPE_LT_002 ){
				if( canvas_.CheckKeyRepeat(MyCanvas.KEY_LT) ){
					// Adding the length before the modulo keeps the page non-negative: with 5
					// hints, page 0 going left gives (0-1+5)%5 = 4; an empty hintData_ would
					// divide by zero.
					page_ = (page_-1 + apdat_.hintData_.Length) % apdat_.hintData_.Length;
				}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_RT) ){
					page_ = (page_+1 + apdat_.hintData_.Length) % apdat_.hintData_.Length;
				}
				if( apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}
			}else if( type_ == TYPE_LT_003 ){
				if( canvas_.CheckKeyRepeat(MyCanvas.KEY_LT) ){
					// Same wrap as above, over the entries in ary1_.
					page_ = (page_-1 + ary1_.Size()) % ary1_.Size();
				}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_RT) ){
					page_ = (page_+1 + ary1_.Size()) % ary1_.Size();
				}
				if( apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}

			}else if( type_ == TYPE_LT_004 ){
				if( canvas_.CheckKeyRepeat(MyCanvas.KEY_LT) ){
					// Here the page count used for wrapping is the value of the TYPE_LAYOFF
					// constant.
					page_ = (page_-1 + TYPE_LAYOFF) % TYPE_LAYOFF;
				}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_RT) ){
					page_ = (page_+1 + TYPE_LAYOFF) % TYPE_LAYOFF;
				}
			
				if( apdat_.IsPushSoftLabel(3) ){
					return Pop();
				}
			}
			return true;
		}
		//--------------------------------------------------------------------------
		//	駐車場選択
		//--------------------------------------------------------------------------
		private bool TYPE_PARKING_SELECT_Update()
		{
			// Left and right cycle page_ through list1_, whose entries are indices into
			// apdat_.garage_.
			if ( canvas_.CheckKeyRepeat(MyCanvas.KEY_LT) ) {
				page_ = (page_-1 + list1_.Length) % list1_.Length;
			}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_RT) ) {
				page_ = (page_+1 + list1_.Length) % list1_.Length;
			}
			if ( canvas_.CheckKeyPulse(MyCanvas.KEY_C) ) {
				// For a building whose model id is 241, the chosen car is recorded into
				// entryData_[9] together with the first group driver found; if no group has a
				// driver, the record gets a null character. For any other building, the car is
				// assigned to the building.
				if( building_.model_.id_ == 241 ){
					Character chara = null;
					foreach( Group grp in apdat_.groups_ ){
						chara = grp.GetDriver();
						if( chara != null ) break;
					}
					apdat_.entryData_[9].winningRecord_ = new CarRecord(CarRecord.Type.Entry, apdat_.garage_[list1_[page_]], chara); 
				}else{
					building_.car_ = apdat_.garage_[list1_[page_]];
				}
				// Confirming closes through Pop(1), while the soft-label cancel below uses Pop().
				return Pop( 1 );
			}
			if ( apdat_.IsPushSoftLabel(3) ) {
				return Pop();
			}
			return true;
		}
		/// <summary>
		/// Only sets the form type; the ad flow itself runs in ProChindon, starting at processStep_
		/// 0.
		/// </summary>
		public static SubForm CreateChindon()
		{
			SubForm subForm = new SubForm(TYPE_CHINDON);
			return subForm;
		}
		private void InitChindon()
		{
		}
		public Human GetChindonTrack()
		{
			// Returns the first Human in the chindon list whose chindonNumber_ is 0, or null when
			// none matches.
			for( int i=0; i<apdat_.humans_[MainSurface.HUMAN_TYPE_CHINDON].Size(); ++i )
			{
				Human hum = (Human)apdat_.humans_[MainSurface.HUMAN_TYPE_CHINDON].ElementAt(i);
				if( hum.chindonNumber_ == 0 ) return hum;
			}
			return null;
		}
		private bool ProChindon()
		{
			// Without a matching Human the flow cannot continue, so the form closes at once.
			Human hum = GetChindonTrack();
			if( hum == null ){
				return Pop();
			}
			// processStep_ drives the flow: 0 picks an opening event, 1 asks the yes/no question,
			// 2 waits for the movie to end.
			if( processStep_ == 0 ){
				// The talk count goes up on every visit to step 0, whichever branch follows.
				hum.chindonTalkCnt_++;	
				
				//ツールを使ったら動画再生をスキップ
				if( apdat_.save_.ints[TYPE_USE_CHARA_TOOL] == 1 ){
					// When the tool flag in save_.ints is 1, it is cleared, an event runs and the
					// form closes without showing the ad prompt.
					apdat_.save_.ints[TYPE_USE_CHARA_TOOL] = 0;
					apdat_.ExecEvent(468, null, null);
					return Pop();
				}
				
				// A Human with no ads watched yet, or one without chindonCmEnd_ set, moves on to
				// the prompt after its event; once chindonCmEnd_ is set, only the closing event
				// runs.
				if( hum.chindonReadCnt_ == 0 ){
					apdat_.ExecEvent(463, null, null);
					processStep_ = 1;
				}else{
					if( hum.chindonCmEnd_ ){
						apdat_.ExecEvent(465, null, null);
						return Pop();
					}else{
						apdat_.ExecEvent(464, null, null);
						processStep_ = 1;
					}
				}
			}else if( processStep_ == 1 ){
				// The first pass creates and pushes the dialog; on a later pass dialog_ is set, so
				// its result is read and dialog_ is cleared so a later visit starts with a new
				// dialog.
				if( dialog_ == null ){
					dialog_ = MakeDialog(LT("広告を見てメダルをGET!!"), BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
				else{
					int result = dialog_.result_;
					dialog_ = null;
					// Result 0 is the first button of BUTTONSTR_HAI_IIE; it starts the movie and
					// moves to step 2, and any other result closes the form.
					if( result == 0 ){
						MyTapjoy tapjoy = MyTapjoy.GetInstance();
						tapjoy.ShowMovie();
						processStep_++;
					}else{
						return Pop();
					}
				}
			}else if( processStep_ == 2 ){
				// The offer state is polled every frame; while it is neither Failed nor Completed,
				// the method returns true and waits.
				MyTapjoy tapjoy = MyTapjoy.GetInstance();
				Tapjoy.OfferState state = tapjoy.GetOfferState();
				if( state == Tapjoy.OfferState.Failed )
				{
					// On failure this form is popped first, then an error dialog is pushed in its
					// place.
					Pop();
					return Push( MakeDialog(LT("通信に失敗しました")) );
				}
				if ( state == Tapjoy.OfferState.Completed ) {
					//読んだカウントアップ
					hum.chindonReadCnt_++;
					
					//キャラ　無償チンドンＣＭフラグON
					if( hum.chindonReadCnt_ >= 1 && main.Util.Random(2) == 0 ){
						// The read count was just raised, so the >= 1 test always holds and the
						// coin flip alone decides. On success, every chindon Human gets
						// chindonCmEnd_ set and its script cleared, not only the one that was
						// watched.
						for( int i=0; i<apdat_.humans_[MainSurface.HUMAN_TYPE_CHINDON].Size(); ++i )
						{
							Human cHum =  (Human)apdat_.humans_[MainSurface.HUMAN_TYPE_CHINDON].ElementAt(i);
							cHum.chindonCmEnd_ = true;
							cHum.ClearScript();
						}
					}
					
					// The event chosen depends on whether the flag is now set on this Human, and
					// the result is saved before closing.
					if( hum.chindonCmEnd_ ){
						apdat_.ExecEvent(467, null, null);
					}else{
						apdat_.ExecEvent(466, null, null);	
					}
					
					apdat_.AutoSave();
					
					return Pop();
				}
			}
			return true;
		}
		private void DrawChindon( Graphics g )
		{
			// The connection indicator is drawn only while waiting for the movie result in step 2.
			if( processStep_ == 2 ){
				ConnectForm.DrawConnect( g );
			}
		}

		
		//--------------------------------------------------------------------------
		//	ショップ品購入処理
		//--------------------------------------------------------------------------
		public DataPack ShopBuyGoods( DataPack goods, bool free = false )
		{
			// res stays null when goods.type_ is none of item, parts, type 0 or car kit, though
			// payment and stock changes still happen.
			DataPack res = null;

			//支払い金額を取得
			int point, medal;
			// GetPrice returns the money price and fills point and medal; only one currency is
			// charged, tried in the order points, medals, money.
			long money = GetPrice(goods, out point, out medal);
			
			// Goods that are not items keep the Box buy type; for items the category or id picks
			// the type, and unmatched items become Other. buyType is only passed on with medal
			// payments.
			int buyType = (int)main.AccessLog.BuyType.Box;
			if( goods.type_ == DataPack.TYPE_ITEM )
			{
				ItemData item = goods.Get<ItemData>();
				if( item.category_ == ItemData.CATEGORY_FUEL )
				{
					buyType = (int)main.AccessLog.BuyType.Fuel;
				}
				else if( item.category_ == ItemData.CATEGORY_NITRO )
				{
					buyType = (int)main.AccessLog.BuyType.Nitro;
				}
				else if( item.id_ == ShopForm.ITEM_ID_REPAIR_KIT_G )
				{
					buyType = (int)main.AccessLog.BuyType.Repair;
				}
				else if( item.id_ == ShopForm.ITEM_ID_REPAIR_KIT_S )
				{
					buyType = (int)main.AccessLog.BuyType.RepairS;
				}
				else if( item.id_ == ShopForm.ITEM_ID_REPAIR_KIT_M )
				{
					buyType = (int)main.AccessLog.BuyType.RepairM;
				}
				else if( item.id_ == ShopForm.ITEM_ID_REPAIR_KIT_L )
				{
					buyType = (int)main.AccessLog.BuyType.RepairL;
				}
				else if( item.id_ == ShopForm.ITEM_ID_REPASS_KIT )
				{
					buyType = (int)main.AccessLog.BuyType.Repass;
				}
				else if(item.id_ == ShopForm.ITEM_ID_COMPOSE_MATERIAL )
				{
					buyType = (int)main.AccessLog.BuyType.ComposeMaterial;
				}
				else if(item.id_ == ShopForm.ITEM_ID_LOBBY_LIFE_SETUP_1)
				{
					buyType = (int)main.AccessLog.BuyType.LobbyLife1;
				}
				else
				{
					buyType = (int)main.AccessLog.BuyType.Other;
				}
					
				//analytics
				if( item.analytics_ != null && item.analytics_.Length > 0 ){
					system.KairoService ks = system.KairoService.GetInstance();
					if (ks != null && !ks.IsCheater()) {
						AnalyticsTracker.TrackPageView(
							 true,
							"購入",
							item.analytics_);
					}				
				}

			}
			
			//代金引き落とし
			if( point > 0 ){
				apdat_.SubPoint( point );
			}
			else if( medal > 0 ){
				apdat_.SubMedal( medal, (int)buyType );
			}else if( money > 0 ){
				apdat_.SubMoney( money, true);
			}
			
			//動作
			bool isFreeItem = false;
			if( goods.type_ == DataPack.TYPE_ITEM )
			{
				ItemData item = goods.Get<ItemData>();
				ItemData suppotStore = null;
				int itemValue = 0;
				// Fuel, nitro and grain refill a percentage of their maximum, limited by the room
				// left. For example, data_[0][0] = 50 with a fuel max of 200 gives 100, the room
				// left is 200 - 150 = 50, and both go to ClampMax. These items then use that
				// amount as their store quantity.
				if( item.category_ == ItemData.CATEGORY_FUEL )
				{
					itemValue = main.AppData.ClampMax( item.data_[0][0] * apdat_.GetFuelMax() / 100, apdat_.GetFuelMax() - apdat_.GetFuel() );
					suppotStore = apdat_.itemData_[3];
				}
				if( item.category_ == ItemData.CATEGORY_NITRO )
				{
					itemValue = main.AppData.ClampMax( item.data_[0][0] * apdat_.GetNitroMax() / 100, apdat_.GetNitroMax() - apdat_.GetNitro() );
					suppotStore = apdat_.itemData_[4];
				}
				if( item.category_ == ItemData.CATEGORY_GRAIN )
				{
					itemValue = main.AppData.ClampMax( item.data_[0][0] * apdat_.GetGrainMax() / 100, apdat_.GetGrainMax() - apdat_.GetGrain() );
					suppotStore = apdat_.itemData_[5];
				}
				// Random items count their limited sale stock down by one, but never below zero
				// and not when sold infinitely.
				if( item.Check(ItemData.FLG_RANDOM_ITEM) && item.saleNum_ > 0 && !item.Check( ItemData.FLG_INFINITY_SELL ) )
				{
					item.saleNum_--;
				}
				// 無限ラベル付きは、無限設定だけ見る
				if( item.Check( ItemData.FLG_INFINITY_SELL ) ){
					isFreeItem = true;
				}
				
				// The value string is converted into the matching store item's unit when one
				// exists; any exception from the script is caught, so the item is still added to
				// the store.
				try{
					string valueStr = Comma(itemValue);
					if( suppotStore != null ){
						valueStr = Comma(main.AppData.ChangeMeasurementSystem( itemValue, suppotStore.unit_));
					}
					apdat_.ExecuteScript( item.execsScript_, true, valueStr, new int[]{ itemValue }, 0 );
				}catch( System.Exception )
				{
				}
				apdat_.store_.Add( item, suppotStore != null ? itemValue : 1 );
				item.buyNum_++;
				res = new DataPack(item);
			}else if( goods.type_ == DataPack.TYPE_PARTS || goods.type_ == 0 )
			{
				// Type 0 goods carry raw PartsData and are turned into a fresh Parts; parts goods
				// are wrapped in a new Parts built from the listed one before going into the
				// store.
				Parts p = goods.type_ == DataPack.TYPE_PARTS ? goods.Get<Parts>() : null;
				if( p == null )
				{
					PartsData orgData = goods.Get<PartsData>();
					p = new Parts();
					p.Init( orgData );
				}else
				{
					p = new Parts( p );
				}
				
				apdat_.store_.Add( p, true );
				res = new DataPack(p);
			}else if( goods.type_ == DataPack.TYPE_CARKIT )
			{
				CarKit kit = new CarKit(goods.Get<CarKit>());
				apdat_.store_.Add( kit );
				res = new DataPack(kit);
			}

			//残数
			bool removeList = false;
			// A num_ of -1 means unlimited stock; otherwise one is taken, and at zero or less the
			// goods are removed from every page's list, not only the current one.
			if( goods.num_ != -1 && !isFreeItem ){
				goods.num_--;
				if( goods.num_ <= 0 ) removeList = true;	
			}
			if( removeList )
			{
				for( int i=0; i<dataTable_.Count; ++i )
				{
					dataTable_[i].List.Remove(goods);
				}
			}
			// Keeps select_ inside the current page after a removal; on an emptied page the inner
			// clamp gets -1 and the outer one raises it to 0, and the scroll window is then
			// refitted.
			select_ = main.AppData.ClampMin( main.AppData.ClampMax( select_, dataTable_[page_].List.Count-1 ), 0 );
			ScrollUpdate( dataTable_[page_].List.Count, scrollMax_ );
			
			// The sound played is chosen by the value of TYPE_OFFER.
			apdat_.PlaySe( TYPE_OFFER );

			shopBuyCount_++;
			
			return res;
		}
		//--------------------------------------------------------------------------
		//	購入キャンセルdataは前から差し込まれる
		//--------------------------------------------------------------------------
		public void ShopPurchaseGoods( DataPack goods )
		{
			//支払い金額を取得
			long money = GetPrice(goods);
			
			//代金返却
			apdat_.AddMoney( money, true);
			
			//動作
			if( goods.type_ == DataPack.TYPE_ITEM )
			{
				// Money is refunded with AddMoney. The item, parts or kit is then taken out of the
				// store: one unit for items, the given object for parts and kits.
				ItemData item = goods.Get<ItemData>();
				apdat_.store_.Sub( item, 1 );
			}else if( goods.type_ == DataPack.TYPE_PARTS )
			{
				Parts p = goods.Get<Parts>();
				apdat_.store_.Sub( p );
			}else if( goods.type_ == DataPack.TYPE_CARKIT )
			{
				CarKit kit = goods.Get<CarKit>();
				apdat_.store_.Sub( kit );
			}
			
			//残数
			if( goods.num_ != -1 ){
				goods.num_--;
				if( goods.num_ <= 0 ){
					for( int i=0; i<dataTable_.Count; ++i )
					{
						dataTable_[i].List.Remove(goods);
					}
					select_ = main.AppData.ClampMin( main.AppData.ClampMax( select_, dataTable_[page_].List.Count-1 ), 0 );
					ScrollUpdate( dataTable_[page_].List.Count, scrollMax_ );
				}
			}
			shopBuyCount_++;
		}
		//--------------------------------------------------------------------------
		//	横縦のスクロールのための変数を更新
		//--------------------------------------------------------------------------
		private void ScrollControl( int num, int showMax )
		{
			// Wraps the shared select_ through the three-argument form and stores the new value
			// back.
			select_ = ScrollControl( num, showMax, select_ );
		}
		//--------------------------------------------------------------------------
		//	横縦のスクロールのための変数を更新
		//--------------------------------------------------------------------------
		private int ScrollControl( int num, int showMax, int value )
		{
			// With an empty list the value becomes 0 and no keys are read; otherwise up and down
			// wrap around, e.g. with num 4, up from 0 gives 3 and down from 3 gives 0.
			if( num <= 0 )
			{
				return 0;
			}
			if( canvas_.CheckKeyRepeat(MyCanvas.KEY_UP) )
			{
				value = (value-1+num) % num;
			}else if( canvas_.CheckKeyRepeat(MyCanvas.KEY_DOWN) )
			{
				value = (value+1)     % num;
			}
			ScrollUpdate( num, showMax, value );
			return value;
		}
		//--------------------------------------------------------------------------
		//	横縦のスクロールのための変数を更新
		//--------------------------------------------------------------------------
		public void ScrollUpdate( int num, int showMax )
		{
			// Fits the scroll window to select_.
			ScrollUpdate( num, showMax, select_ );
		}
		//--------------------------------------------------------------------------
		//	横縦のスクロールのための変数を更新
		//--------------------------------------------------------------------------
		public void ScrollUpdate( int num, int showMax, int value )
		{
			// The window is showMax rows starting at scrollValue_. With num 10 and showMax 4, a
			// value of 5 is past row 3, so scrollValue_ becomes 5-3 = 2, showing rows 2 to 5.
			if( num <= 0 )
			{
				return;
			}
			if( value >= scrollValue_ + showMax )
			{
				scrollValue_ = value-(showMax-1);
			}
			if( value < scrollValue_ )
			{
				scrollValue_ = value;
			}
			// Pulls the window back so no empty rows show past the end: with num 3, showMax 4 and
			// scrollValue_ 1, 3 < 5 lowers it to 0.
			while( scrollValue_ > 0 && num < scrollValue_+showMax )
			{
				//不要なスクロールを除く
				scrollValue_--;
			}
		}
		//--------------------------------------------------------------------------
		//	スクロール
		//--------------------------------------------------------------------------
		private void DrawScroll( Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType )
		{
			//チーム情報
			int ox = 0;
			// For team info, the touch strip at the top of the list gets 30 extra pixels of
			// height; once scrolled, it starts 15 pixels higher and gains 15 instead.
			int ex = 0;
			if( type_ == TYPE_GROUPINFO )
			{
				if( scrollValue_ == 0 )
				{
					ox = 0;
					ex = 30;
				}else
				{
					ox = -15;
					ex = 15;
				}
			}
			
			// Registers a touch strip SCROLL_W wide just right of the window, bound to KEY_RT,
			// carrying num, showMax and selectValueType for the touch handler.
			GameView.AddTouch(
				 g,
				TOUCH_SCROLL_UP,
				wnd[CWND_W]+2,
				wnd[CWND_Y]+1+ox,
				SCROLL_W,
				wnd[CWND_H]-wnd[CWND_Y]-2+expand+ex,
				MyCanvas.KEY_RT,
				TouchOption.Create( new int[]{
					num,
					showMax,
					selectValueType
				} )
			);
		}
		//--------------------------------------------------------------------------
		//	スクロール
		//--------------------------------------------------------------------------
		private void DrawScroll( Graphics g, int[] wnd, int num, int showMax, int expand, int value, int selectValueType )
		{
			// Registers the same strip without the team-info offsets.
			GameView.AddTouch(
				 g,
				TOUCH_SCROLL_UP,
				wnd[CWND_W]+2,
				wnd[CWND_Y]+1,
				SCROLL_W,
				wnd[CWND_H]-wnd[CWND_Y]-2+expand,
				MyCanvas.KEY_RT,
				TouchOption.Create( new int[]{
					num,
					showMax,
					selectValueType
				} )
			);
		}
		//--------------------------------------------------------------------------
		//	横スクロール
		//--------------------------------------------------------------------------
		private void DrawHorizontalScroll( Graphics g, int[] wnd, int y, int num, int showMax )
		{
			// The bar spans the window width less 3 pixels on each side at height 3, with num-1 as
			// its top value and scrollValue_ as the current position.
			apdat_.DrawHorizontallScroll(g, wnd[CWND_X]+3, y, wnd[CWND_W]-3-(wnd[CWND_X]+3), 3, scrollValue_, num-1, showMax);
		}
		//--------------------------------------------------------------------------
		//	メニューを有効にする
		//--------------------------------------------------------------------------
		private void AddMenu(int menuId, int state)
		{
			// A null menus_ counts as empty. Each call builds an array one longer, copies the old
			// entries and appends {menuId, state}, so entries stay in the order they were added.
			if( menus_ == null ){
				menus_ = new int[0][];
			}
			int[][] arys = new int[menus_.Length+1][];
			if( menus_.Length > 0 ){
				JSystem.Arraycopy( menus_, 0, arys, 0, menus_.Length );
			}
			arys[arys.Length-1] = new int[]{ menuId, state };
			menus_ = arys;		
		} 
		//--------------------------------------------------------------------------
		//	メニュー付きのウィンドウを描画
		//--------------------------------------------------------------------------
		private Rect DrawMenu( Graphics g, int type )
		{
			// Draws with the third DrawMenu argument set to true.
			return DrawMenu( g, type, true );
		}
	}
}
