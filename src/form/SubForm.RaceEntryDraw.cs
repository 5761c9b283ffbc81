/*
 * Draws the race-entry window for regular, grand-prix, level-up, match-race, revenge and
 * rival-race screens. page_ and list1_ pick what is shown: list1_ values of 0 or more index
 * entryData_, and values of -100 or less index the matchRace* arrays. The window slides using the
 * mode_ and frame_ values set by the update handler. The header, course chart, stats or opponent
 * details, road, weather and temperature, prizes, and footer buttons with touch areas are then
 * drawn. Drawing also writes state: it increments list2_ for entries showing NEW, refreshes
 * circuit_ for match races, caches the win percentage in value1_ and animates value2_ toward it.
 */
using form;
using main;
using surface;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.surface;
using data;
using game;
using game.multiplay;

namespace form
{
public partial class SubForm : MyFormBase , java.lang.JRunnable
{
	/// <summary>
	/// 型式本文描画：レースエントリー
	/// </summary>
	private void TYPE_ENTRY_RACE_Draw( Graphics g )
	{
		//アニメーション遅延
		if( switch1_ ) return;
		
		//描画対象各種
		bool				isMatchRaceEntry	= type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE ||
												( type_ == TYPE_RIVALRACE_ENTRY && list1_[page_] <= -100 );
		// Under the rival type, list1_ values of 0 or more are rival entries, and values of -100
		// or less are drawn as match races.
		bool				isRivalRaceEntry	= type_ == TYPE_RIVALRACE_ENTRY && list1_[page_] >=    0;
		EntryData			entryData			= null;
		// entryData stays null for match races and for an out-of-range page, which then shows the
		// "no tournaments" message.
		if( !isMatchRaceEntry && page_ < list1_.Length )
		{
			entryData = apdat_.entryData_[list1_[page_]];
		}
		// Entry types 3 and 5 show a remaining-time counter in the header.
		bool				timeLimit			= entryData != null && ( entryData.type_ == 3 || entryData.type_ == 5 );
		
		//描画位置・サイズ初期化
		int					baseX				= 21;
		int					baseY				= 181;
		string				qualification		= entryData == null ? null : entryData.GetQualification();
		int					dx					= 218;
		int					dy					= 30;
		int					index				= page_;
		if( isMatchRaceEntry || isRivalRaceEntry )
		{
			dy		= 8;
			baseX	+= 10;
			baseY	+= 16;
			if( type_ == TYPE_RIVALRACE_ENTRY )
			{
				// For example, a list1_ value of -101 maps to match race index 1.
				index = System.Math.Abs( list1_[page_] ) - 100;	//実際はTYPE_MATCHRACE_ENTRYタイプなのでリストはちゃんとしてます
			}
		}
		else
		{
			baseY	+= TYPE_GROUPINFO;
		}
		
		//ウィンドウ描画
		string				title				= LT( "ﾚｰｽ ｴﾝﾄﾘｰ" );
		if( isMatchRaceEntry || isRivalRaceEntry )
		{
			title = LT( "ﾏｯﾁﾚｰｽ ｴﾝﾄﾘｰ" );
		}
		if( type_ == TYPE_LVUP_RACE )
		{
			title = LT( "レースの昇格" );
		}
		int[]				size				= null;
		if( mode_ == 1 )
		{
			// Mode 1 eases the window width and height toward zero as frame_ advances. Mode 2
			// grows them from 0 toward 103% over frames 0-2, matching the update handler's paging
			// sequence.
			dx		= Graph.Easing( dx		, 0, 2, frame_, -80 );
			baseY	= Graph.Easing( baseY	, 0, 2, frame_, -80 );
		}
		if( mode_ == 2 )
		{
			int	f = frame_;
			if( f <= 2 )
			{
				dx		= Graph.Easing( 0, dx	 * 103 / 100, 2, f, TYPE_COMPOSE_EXECUTE );
				baseY	= Graph.Easing( 0, baseY * 103 / 100, 2, f, TYPE_COMPOSE_EXECUTE );
			}
		}
		// A window shorter than this threshold is skipped altogether unless forceDraw_ is set.
		if( baseY < TYPE_TRAINING && !forceDraw_ )
		{
			return;
		}
		if( type_ == TYPE_MATCHRACE_REVANGE )
		{
			size = DrawWindow( g, dx, baseY, title, 8, dy, baseX, 4 );//一勝負目の相手なので矢印を消す
		}
		else
		{
			size = DrawWindow( g, dx, baseY, title, 8, dy, baseX, 4, page_, list1_.Length, 0, 0 );
		}
		// During the paging animation only the empty window frame is drawn.
		if( mode_ != 0 && !forceDraw_ ) return;
		
		// Across this method, size[9] and size[7] serve as the left and right edges, size[6] and
		// size[8] as the content top and bottom, and size[10] as the width of the ruled line.
		int					left				= size[9] + 10;
		int					y					= GetBoxHeaderY( size[6] );
		y = GetBoxHeaderY( size[6] );
		
		//ヘッダ描画
		if( entryData != null && !isRivalRaceEntry )
		{
			//トロフィー
			if( entryData.highRank_ != -1 && entryData.highRank_ <= 2 )
			{
				int		trophyImage		= entryData.GetTrophyImage( entryData.highRank_ );
				int[]	trophyRect		= apdat_.resCom_.seb[TYPE_TRAINING].GetSprite( trophyImage, 0 );
				int		trophyY			= y + 12;
				// Vertical fit uses the sprite height in trophyRect[5]. A height of 8 moves the
				// trophy up by 2, and a height of 27 moves it down by 4.
				if( trophyRect[5] < 12 )
				{
					trophyY -= ( 12 - trophyRect[5] ) / 2;
				}
				if( trophyRect[5] > 23 )
				{
					trophyY += trophyRect[5] - 23;
				}
				apdat_.resCom_.DrawSeb( g, size[9] + 7, trophyY, TYPE_TRAINING, trophyImage );
			}
			//アイコン(名前中央寄せ)
			string			name		= entryData.GetName( false, -1 );
			int				nameW		= g.StringWidth( name ) + 20;
			// The icon and name are centred together around TYPE_PARTS_INFO, with 20 added for the
			// icon. They shift 15 left to make room for the timer.
			int				nameX		= TYPE_PARTS_INFO - nameW / 2;
			if( timeLimit ) nameX -= 15;
			
			apdat_.DrawIcon( g, nameX, y, entryData );
			g.SetColor( 30, 30, 30 );
			g.DrawString( entryData.GetName( false, -1 ), nameX + 20, y );

			//時間
			if( timeLimit )
			{
				g.PushFont( 8 );
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( LT( "残り時間" ), size[7] - 23, y + 1, TYPE_DUMMY1 );
				g.PopFont();
				
				// Remaining time is the appearance length minus the time elapsed since
				// appearBeginTime_, floored at 0, so an expired entry shows zero rather than a
				// negative value.
				long			remainTime		= main.AppData.ClampMin( entryData.appearTimeLength_ - ( main.AppData.GetTimeMillis() - entryData.appearBeginTime_ ), 0L );
				apdat_.DrawTimeDigital( g, size[7] - 5, y + 3, remainTime, 4 );
			}
		}
		//新規アイコン
		if( entryData != null && entryData.new_ )
		{
			apdat_.resCom_.DrawSeb( g, size[9], size[6] - 1, 16 );
			// This per-frame counter is what the update handler checks to clear new flags.
			list2_[entryData.id_]++;
		}
		
		//描画開始
		y = size[6] + 14;
		g.PushFont( 11 );//■CSのみ
		
		//エントリーデータなし（一勝負目はデータなしは派生しないので以下の表示はされない）
		if( entryData == null && !isMatchRaceEntry )
		{
			int			top		= size[6] + ( size[8] - size[6] ) / 2;
			g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
			g.DrawString( LT( "エントリー出来る大会は" ), 120, top - 14, 2 );
			g.DrawString( LT( "開催されていません" ), 120, top - 14 + 16, 2 );
			g.PopFont();
		}
		else
		{
			//登録エントリ位置情報抽出
			int[]		ryunIndex	= null;
			if( isMatchRaceEntry )
			{
				// The circuit row holds the circuit index at 0, weather at 2, temperature at 3,
				// and course at 5. Index 1 is passed to the win-percentage calculation.
				ryunIndex = matchRaceCircuits_[index];
			}
			else
			{
				ryunIndex = entryData.circuits_[0];
			}
			//ステージ情報
			CircuitData			circuit				= apdat_.circuitData_[ryunIndex[0]];
			int					stage				= circuit.stage_;
			int					course				= ryunIndex[5];
			//描画位置種別
			int					weather				;
			int					temperature			;
			int					road				;
			if( isMatchRaceEntry )
			{
				weather			= ryunIndex[2];
				temperature		= ryunIndex[3];
				// Match races derive the road type from the circuit and weather. Entries supply
				// their own road type.
				road			= circuit.GetRoad( weather );
			}
			else
			{
				weather			= entryData.weathers_[0];
				temperature		= entryData.temperatures_[0];
				road			= entryData.GetRoad(-1);
			}
			
			//基準位置分割
			int				x0;
			int				y0;
			int				dw;
			int				dh;
			//左
			dw	= size[7] - 10 - TYPE_PARTS_INFO;
			dh	= TYPE_OFFER;
			x0	= TYPE_PARTS_INFO;
			y0	= size[6] + 10;
			//マッチレースチーム名と後援先表示
			if( isMatchRaceEntry || isRivalRaceEntry )
			{
				//マッチレースチーム
				g.SetColor( TYPE_OFFER, 255, 100 );
				// For match and rival races, the circuit name is drawn centred over the chart, and
				// the chart area is then narrowed and moved down.
				main.Util.DrawStringShadow( g, circuit.name_, x0 + dw / 2 - 5, y0, Graphics.GetColorOfRGB(30, 30, 30), 2 );
				//GUI位置調整
				x0	+= 10;
				dw	-= 10;
				y0	+= 16;
				if( isMatchRaceEntry )
				{
					// circuit_ is reloaded only when its id differs from the current match-race
					// circuit.
					if( circuit_ == null || circuit_.id_ != matchRaceCircuits_[index][0] )
					{
						circuit_ = apdat_.circuitData_[matchRaceCircuits_[index][0]];
					}
				}
			}
			//コース全体図
			Image				image				= circuit.GetChart( false );
			int[]				tips				= apdat_.mapInfo_[circuit.course_][stage];
			// The chart is drawn at half the size of its source rectangle tips[1..4] and centred
			// in the dw×dh box. A 200-pixel-wide source, for example, becomes 100 wide.
			if( tips != null && image != null )
			{
				g.DrawScaledImage(	image,
									x0 + ( dw - tips[3]/2 ) / 2,
									y0 + ( dh - tips[4]/2 ) / 2,
									tips[3]/2,
									tips[4]/2,
									tips[1], tips[2], tips[3], tips[4] );
			}
			//右
			int x		= TYPE_MEC_TRAINING_SELECT;
			dx		= x - 10;
			dy		= y + 24;
			int leftY	= size[8] - TYPE_SCRAP - 2 ;
			//■ステータス
			if( !isMatchRaceEntry && !isRivalRaceEntry )
			{
				g.SetColor( Graphics.GetColorOfRGB( TYPE_OFFER, 100, 200 ) );
				g.DrawString( LT( "レベル" ), left, y );
				y			+= 18;
				//レベルを表示
				int			starMax			= main.AppData.ClampMin( ( entryData.level_ + 1 ) / 2, 5 );
				int			sdx				= 17;
				int			sdy				= 14;
				for( int i = 0 ; i < starMax ; i++ )
				{
					x0		= left + ( i % 5 ) * sdx;
					y0		= y - 4 + ( i / 5 ) * sdy;
					if( starMax > 5 ) y0 -= 3;//5個以下なら初めの位置から開始
					
					int				page		= 0;
					if( i * 2 == entryData.level_ - 1 )
					{
						page		= 1;
					}
					else if( i * 2 < entryData.level_ - 1 )
					{
						page		= 2;
					}
					// The empty star base is drawn first, and the fill state is layered on top of
					// it.
					apdat_.resGame_.DrawSeb( g, x0, y0, 22, 0 );
					apdat_.resGame_.DrawSeb( g, x0, y0, 22, page );
				}
				y			= dy;
				y += 18;
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( LT( "賞金" ), left, y );
				g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
				g.DrawString( YEN( entryData.GetPrize(0) ), dx, y, 4 );
				y += 18;
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( LT( "成績" ), left, y );
				g.SetColor( 30, 30, 30 );
				g.DrawString( LT( "<0>戦<1>勝", entryData.entryCount_ + "\t" + entryData.championCount_ ), dx, y, 4 );
				y += 18;
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( "BEST", left, y );
				g.SetColor( 30, 30, 30 );
				g.DrawString( apdat_.GetTimeString( circuit.bestTime_ ), dx, y, 4 );
			}
			else
			{
				//オーナー氏名とクルマ
				OnlineTeam		team				= null;
				Car				car					= null;
				Character		driver				= null;
				if( isMatchRaceEntry )
				{
					team			= matchRaceTeams_[index];
					car				= team.car_;
					driver			= team.driver_;
				}
				else
				{
					car				= entryData.rivalCar_;
					// A rival's driver comes from racers_[0][2], the slot the accept handler fills
					// with the driver id.
					driver			= apdat_.characters_[entryData.racers_[0][2]];
				}
				// The car is centred halfway between the left edge and dx.
				int				carCenter		= left + ( dx - left ) / 2;
				y			= size[6] + 10;
				//---1
				int				carY			= y + 50;
				if( type_ == TYPE_MATCHRACE_REVANGE )
				{
					carY		+= 10;
				}
				if( type_ == TYPE_RIVALRACE_ENTRY )
				{
					carY		+= 10;
				}
				apdat_.DrawCar( g, carCenter - 10, carY, new game.paint.PaintCar( car, 4, 0, 0, 0 ).SetLoop( loopCounter_ ), new game.paint.PaintChara( driver, -1, -1, 0, -1 ), 0, -1 );
				g.SetColor( 255, 100, TYPE_OFFER );
				main.Util.DrawStringShadow( g, isMatchRaceEntry ? team.name_ : driver.name_, carCenter, y, Graphics.GetColorOfRGB( 30, 30, 30 ), 2 );
				if( type_ == TYPE_MATCHRACE_REVANGE )
				{
					new Balloon( LT( "勝負だ!!" ), -0xF3BA05 ){ Scale = 0.8f }.Draw( g, carCenter - 10, carY - 28 );
				}
				//---2
				y			= leftY;
				// Only match races have an OnlineTeam. For them the league points are shown, plus
				// the league result for a win and for a loss, the loss as an absolute value.
				if( team != null )
				{
					//左
					int				scoreX			= dx;
					int				gy				= size[6] - 4;
					apdat_.resCom_.DrawSeb( g, left + 3 + 14, gy - 2, TYPE_BUILD_LIST );
					apdat_.DrawNumImage( g, TYPE_USE_TOOL_CHARA, team.leaguePoint_, left + 25 + 14, gy + 1, 0, 0 );
					
					//右
					int				winScore		= apdat_.GetLeagueResultScore( apdat_.GetLeaguePoint(), apdat_.save_.ints[ TYPE_COMPOSE_EXECUTE ], team.leaguePoint_, true  );
					int				loseScore		= apdat_.GetLeagueResultScore( apdat_.GetLeaguePoint(), apdat_.save_.ints[ TYPE_COMPOSE_EXECUTE ], team.leaguePoint_, false );
					
					g.SetColor( Graphics.GetColorOfRGB(  64,  64, 255 ) );
					g.DrawString( LT( "勝利" ), left, y );
					apdat_.resCom_.DrawSebAnchor( g, scoreX - 25, y - 2, TYPE_BUILD_LIST, 0, 4 );
					apdat_.DrawNumImage( g, TYPE_LVUP_RACE, winScore, scoreX - 12, y + 1, 0, 0 );
					apdat_.resCom_.DrawSebAnchor( g, scoreX - 12 - 1, y + 1, TYPE_LVUP_RACE , 10, 4 );
					
					g.SetColor( Graphics.GetColorOfRGB( 255,  64,  64 ) );
					g.DrawString( LT( "敗北" ), x, y );
					scoreX = size[7] - 10;
					apdat_.resCom_.DrawSebAnchor( g, scoreX - 25, y - 2, TYPE_BUILD_LIST, 0, 4 );
					apdat_.DrawNumImage( g, TYPE_LVUP_RACE_LIST, System.Math.Abs( loseScore ), scoreX - 12, y + 1, 0, 0 );
					apdat_.resCom_.DrawSebAnchor( g, scoreX - 12 - 1, y + 1, TYPE_LVUP_RACE_LIST, 11, 4 );
				}
				//---3
				if( isMatchRaceEntry || isRivalRaceEntry )
				{
					//賞金
					DataPack		prize			= null;
					int				money;
					if( isMatchRaceEntry )
					{
						money = matchRaceMonies_[index];
						// Only the first prize pack is shown, if one exists.
						if( matchRacePrizes_[index].Length > 0 )
						{
							prize = matchRacePrizes_[index][0];
						}
					}
					else
					{
						money = entryData.GetPrize(0);
						if( entryData.GetPrizeItemNum() > 0 )
						{
							prize = entryData.GetPrizeItem( 0 );
						}
					}
					y += 18;
					g.SetColor( TYPE_OFFER, 100, 200 );
					g.DrawString( LT( "賞金" ), left, y );
					g.SetColor( 30, 30, 30 );
					g.DrawString( YEN( money ), dx, y, 4 );
					//賞品
					y += 18;
					g.SetColor( TYPE_OFFER, 100, 200 );
					g.DrawString( LT( "賞品" ), left, y );
					if( prize != null )
					{
						//		アイコンを表示
						if( prize.type_ == 4 && !prize.Get<ItemData>().IsIconOmitable() )
						{
							int[]		pos		= apdat_.GetEvenlyDivisionArea( left, dx, 6, 1, 2, true );
							pos[0] -= 7;
							//アイテム数の幅を求める
							int pw = apdat_.resCom_.seb[24].GetBoundingRect()[2] * main.Util.GetNumFigures( prize.opt_[0] );
							//枠後部と数字の間にギャップを設けて表示位置決定
							int				tx				= main.AppData.ClampMax( pos[1] - pw - 16, pos[0] );
							//アイテム数画像を表示
							apdat_.DrawIcon( g, tx, y - 2, prize, 0 );
							apdat_.DrawNumImage( g, 24, prize.opt_[0], pos[1], y + 1, 0, 4 );
						}
						//		文字を表示
						else
						{
							string		text		= prize.GetName();
							int			sdx			= left + 20;
							g.SetColor( 30, 30, 30 );
							g.DrawText( text, sdx, y, dx - sdx, 4 );
						}
					}
				}
			}
			y = dy;
			y += TYPE_TUNE_MACHINE_LIST;
			// Match and rival layouts put the road row just under the opponent block instead of
			// below the stats.
			if( isMatchRaceEntry || isRivalRaceEntry )
			{
				y = leftY + 18;
			}
			if( entryData != null && entryData.caskets_ > 0 )
			{
				g.PushMatrix( Matrix.ScaleTemporary( 0.8f, 0.8f, 0, 0 ) );
				apdat_.resCom_.DrawSebAnchor( g, x + 2, y - 18 + 11 + 2, TYPE_TECH_UPGRADE, 1, TYPE_SPONSOR_PAY );
				g.PopMatrix();
				int				ex				= x + 20;
				apdat_.DrawNumImage( g, TYPE_LVUP_SKILL, entryData.caskets_, ex, y - 18 + 11, 0, 64 );
			}
			//ロードタイプ
			g.PushMatrix( Matrix.ScaleTemporary( 0.78f, 0.78f, 0, 0 ) );
			apdat_.resCom_.DrawSeb( g, x + 2, y, TYPE_ANALYSIS_GROUP, road );
			g.PopMatrix();
			// A road number is shown only in weather 0, and only when it is no more than
			// TYPE_COMPOSE_EXECUTE.
			if( weather == 0 )
			{
				int				rdNum			= circuit.stageRoads_[road];
				if( rdNum <= TYPE_COMPOSE_EXECUTE )
				{
					g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0, 0 ) );
					apdat_.DrawNumImage( g, TYPE_MATCHRACE_ENTRY, "", rdNum, ";", x + 2 + 5, y + 9, 0, 2 );
					g.PopMatrix();
				}
			}
			g.SetColor( ChipModel.ROADTYPECOLORS[road] );
			// Spec names at 22 plus the road index are the same slots the race-ready screen
			// compares through GetSpeck.
			g.DrawString( CarData.SPECKNAMES[22 + road], x + 17, y );
			g.DrawString( circuit.GetCourseKm( course, 1 ), size[7] - 10, y, 4 );
			//場所						
			y += 18;
			g.SetColor( Graphics.GetColorOfRGB(  30,  30,  30 ) );
			// Temperature level -1 and level 1 tint the place and temperature text. Any other
			// level keeps the dark default.
			int				tempLv			= EntryData.GetTemperaturesLevel( temperature );
			if( tempLv == -1 )
			{
				g.SetColor( 0, TYPE_MATCHRACE_RESULT, 255 );
			}
			if( tempLv == 1 )
			{
				g.SetColor( Graphics.GetColorOfRGB( 255,  64,   0 ) );
			}

			apdat_.DrawCircuitIcon( g, x, y, entryData, circuit, false );
			g.DrawText( circuit.place_, x + 17, y, 41, 0 );
			// A weather icon value of -1 means no icon is drawn.
			int				weatherIcon		= EntryData.WEATHERICONS[weather];
			if( weatherIcon != -1 )
			{
				g.PushMatrix( Matrix.ScaleTemporary( 0.78f, 0.78f, 0, 0 ) );
				apdat_.resCom_.DrawSeb( g, size[7] - TYPE_DEVCAR_GROUP, y, TYPE_STATUS_HINT, weatherIcon );
				g.PopMatrix();
			}
			g.DrawString( apdat_.GetTemperature( "<0>℃", temperature ), size[7] - 10, y, 4 );
			//詳細
			if( ! isMatchRaceEntry && ! isRivalRaceEntry )
			{
				DataPack		prizeItem		= entryData.GetPrizeItem( 0 );
				DataPack		prizeParti		= entryData.GetPrizePartic();
				// The detail block is anchored 44 pixels above the content bottom, with a ruled
				// line drawn above it.
				y = size[8] - 26 - 18;
				g.SetColor( AppData.COLOR_RULED_LINE );
				g.FillRect( size[9] + 2, y, size[10] - 4, 1 );
				y += 7;
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( LT( "ﾗﾝｸﾎﾟｲﾝﾄ" ), size[9] + 10, y );
				g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
				g.DrawString( "+" + entryData.GetRankPoint(0), dx + 20, y, 4 );
				x0 = x + 20;
				g.PushMatrix( Matrix.ScaleTemporary( 0.67f, 0.67f, 0, 0 ) );
				apdat_.resCom_.DrawSeb( g, x0, y - 1, TYPE_RECEIVED_MARKET, 0 );
				g.PopMatrix();
				// The gauge shows the current rank points from the save slot, the points needed
				// for the next rank, and this entry's gain.
				apdat_.DrawRankGauge( g, x0, y + 6, size[7] - 10 - x0, apdat_.save_.ints[ TYPE_LAYOFF ], apdat_.GetNextRankPoint( -1 ), entryData.GetRankPoint(0) );
				y += 18;
				int index2		= 0;
				// Up to three columns are drawn: winning prize, participation prize and special
				// effect, each skipped when missing. index2 counts the drawn columns. The first
				// column right-aligns its value at dx+20, later columns start their text at a
				// fixed x, and a separator goes before the second drawn column.
				for( int i = 0 ; i < 3 ; i++ )
				{
					string text				= null;
					DataPack content		= null;
					bool get				= false;
					int tx					= size[9] + 10;
					int px					= size[7] - 10;
					int textW				= 0;
					
					if( i == 0 )
					{
						text = LT( "優勝賞品" );
						content = prizeItem;
						get = entryData.acquireWinningPrize_;
						textW	= TYPE_GETITEM;
						if( content == null ) continue;
					}
					if( i == 1 )
					{
						text = LT( "参加賞" );
						content = prizeParti;
						get = entryData.acquireParticPrize_;
						textW	= TYPE_TRAINING;
						if( content == null ) continue;
					}
					if( i == 2 )
					{
						text = "";
						if( entryData.specialEffectId_ == -1 ) continue;
					}
					if( index2 == 0 )
					{
						px = dx + 20;
					}
					else
					{
						tx = TYPE_MEC_TRAINING_SELECT + 20;
					}
					
					g.SetColor( TYPE_OFFER, 100, 200 );
					g.DrawText( text, tx, y, textW, 0 );
					if( i < 2 )
					{
						// An already-earned prize shows a mark instead of its amount.
						if( get )
						{
							g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0f, 0f ) );
							apdat_.resGame_.DrawSebAnchor( g, px, y - 1.5f, TYPE_DUMMY3, 0, 4 );
							g.PopMatrix();
						}
						else
						{
							ItemData		itemData		= content.Get<ItemData>();
							// Item id 0 is shown as money, ids 3-5 as fuel digits, and anything
							// else as a count with an icon.
							if( itemData.id_ == 0 )
							{
								g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
								g.DrawString( YEN( content.opt_[0] ), px, y, 4 );
							}//燃料は画像
							else if( itemData.id_ == 3 || itemData.id_ == 4 || itemData.id_ == 5 )
							{
								int tempFuel	= content.opt_[0];
								int numItem		= main.Util.GetNumFigures( tempFuel );
								int third		= ( numItem - 1 ) / 3;
								// With 12345 fuel: 5 digits, one group gap, width 35+6+16=57,
								// ratio 49/57≈0.86. With 100: width 37 and ratio capped at 1.
								int fuelWidth	= numItem * 7 + third * 6 + 16;//※こちらは数字間隔が広い
								float ratio	= main.AppData.ClampMax( 49.0f / fuelWidth, 1.0f );//幅が短いと縮尺が大きく出るので基準幅で縮小
								g.PushMatrix( Matrix.ScaleTemporary( ratio, ratio, 0f, 0f ) );
								apdat_.DrawNumFuel( g, tempFuel, px, y + 1 + 5, itemData, TYPE_TUNE_MACHINE_LIST );
								apdat_.DrawIcon( g, ( px - fuelWidth * ratio ), y - 2 + ( 16.0f - 16.0f * ratio ) / 2.0f, itemData, false );
								g.PopMatrix();
							}
							else
							{
								int numWidth = apdat_.DrawItemNum( g, px, y + 1, itemData, content.opt_[0], 4 );
								apdat_.DrawIcon( g, px - numWidth - 18, y - 2, itemData, false );
							}
						}
					}
					else
					{
						string effect	= "";
						if( entryData.specialEffectId_ == 0 )
						{
							// The value is in hundredths and shown with at most one decimal. 250
							// gives "2.5", 300 gives "3", and 205 gives "2" because the tenths
							// digit is 0.
							effect = "" + entryData.specialEffectValue_ / 100;
							if( entryData.specialEffectValue_ % 100 / 10 > 0 )
							{
								effect += "." + entryData.specialEffectValue_ % 100 / 10;
							}
							effect		= LT( "", effect );
						}
						g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
						g.DrawString( effect, tx, y );
					}
					//カラムセパレータ
					if( index2 == 1 )
					{
						g.SetColor( AppData.COLOR_RULED_LINE );
						g.FillRect( tx - 5, y, 1, 11 );
					}
					index2++;
					
				}//↑アイテム描画
				//条件
				if( index2 == 0 )
				{
					string condition	= LT( "出走条件" );
					g.SetColor( TYPE_OFFER, 100, 200 );
					g.DrawText( condition, size[9] + 10, y, size[10] - 20, 0 );
					x = size[9] + 10 + g.StringWidth( condition ) + 10;
					//出走条件の存在しているとき
					if( qualification != null )
					{
						g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
						g.DrawText( qualification, x, y, size[7] - 5 - x, 0 );
					}
					else
					{
						//出走条件の存在していないとき
						g.SetColor( Graphics.GetColorOfRGB( 30, 30, 30 ) );
						g.DrawString( LT( "無し" ), dx + 20, y, 4 );
					}
				}
			}
			g.PopFont();
		
			//フッダ描画
			y = GetBoxFooterY( size[8] );
			// Match races get two buttons: challenge, and search again for 500, whose price turns
			// red when unaffordable. Their touch ids are 0x00020000 plus the button index, and
			// select_ mirrors these in the update handler.
			if( type_ == TYPE_MATCHRACE_ENTRY )
			{
				for( int i = 0 ; i < 2 ; i++ )
				{
					int[]				rect		= apdat_.GetEvenlyDivisionArea( size[9], size[7], 0, i, 2, true );
					int					exSize		= 1;
					if( i == 1 )
					{
						exSize		= 2;
					}
					int[]				touch		= DrawButton( g, delegate( Graphics btnG, int btnX, int btnY, int btnW, int btnH )
					{
						//文字列
						string			text		= ( i == 0 ) ? LT( "挑戦する" ) : LT( "他を探す" );
						btnG.PushFont( 9 );
						int				tx			= btnX + btnW / 2;
						int				ty			= btnY + 9;
						//500(Point)で代行
						if( i == 1 )
						{
							btnG.PushFont( 8 );
							string		inspPoint	= YEN( 500 );
							apdat_.resGame_.DrawSebAnchor( btnG, btnX + 20, btnY + btnH / 2 - 1, TYPE_SKILL_INFO, 0, 34 );
							int				tw			= 8 + btnG.StringWidth( inspPoint );
							int				tex			= btnX + 20 - tw / 2;
							int				tey			= btnY + btnH - 10;
							g.SetColor( 255, 255, 255, TYPE_MATCHRACE_RESULT );
							g.FillRect( tex - 1, tey, tw + 2, 9 );//白くする。ここは文字のサイズ(下線が引いてある位置まで)を白くぬりつぶす。
							btnG.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0f, 0f ) );
							apdat_.resCom_.DrawSeb( btnG, tex, tey + 1, TYPE_ITEM_SHOP );
							btnG.PopMatrix();
							tex			+= 8;
							btnG.SetColor( 30, 30, 30 );
							if( !apdat_.CheckMoney( 500 ) )
							{
								btnG.SetColor( 255, 0, 0 );
							}
							main.Util.DrawStringShadow( btnG, inspPoint, tex, tey, Graphics.GetColorOfRGB( 255, 255, 255 ) );
							btnG.PopFont();
							tx		+= 20;
						}
						//ボタン文字表示
						btnG.SetColor( 255, 255, 255 );
						btnG.DrawStringBold( text, tx, ty, Graphics.GetColorOfRGB( TYPE_OFFER, 100, 200 ), 2 );
						btnG.PopFont();
					}, rect[2], y - 2, apdat_.resGame_.seb[TYPE_ENTRY_RACE], exSize, TYPE_COMPOSE_EXECUTE, view_.CheckTouch(3,0x00020000|i), 2 );
					surface.GameView.AddTouch( g, 3, touch[0], touch[1], touch[2], touch[3], 0x00020000|i, TouchOption.Create(1024) );
				}
			}
			else if( type_ == TYPE_RIVALRACE_ENTRY )
			{
				// Rival and revenge screens each draw a single button under touch id 0x00140000.
				int[]		touch		= DrawButton( g, delegate( Graphics btnG, int btnX, int btnY, int btnW, int btnH )
				{
					//文字列
					string		text		= LT( "勝負する" );
					btnG.PushFont( 12 );
					int			ty			= btnY + 8;
					//ボタン文字表示
					btnG.SetColor( 255, 255, 255 );
					btnG.DrawTextBold( text, btnX, ty, btnW, Graphics.GetColorOfRGB( TYPE_OFFER, 100, 200 ), 2 );
					btnG.PopFont();
				}, TYPE_PARTS_INFO, y - 2, apdat_.resGame_.seb[TYPE_ENTRY_RACE], 1, TYPE_COMPOSE_EXECUTE, view_.CheckTouch(3,0x00140000), 2 );
				surface.GameView.AddTouch( g, 3, touch[0], touch[1], touch[2], touch[3], 0x00140000, TouchOption.Create(1024) );
			}
			else if( type_ == TYPE_MATCHRACE_REVANGE )
			{
				//リベンジの時だけ特別
				int[]		touch		= DrawButton( g, delegate( Graphics btnG, int btnX, int btnY, int btnW, int btnH )
				{
					//文字列
					string		text		= LT( "受けて立つ" );
					btnG.PushFont( 12 );
					int			ty			= btnY + 8;
					//ボタン文字表示
					btnG.SetColor( 255, 255, 255 );
					btnG.DrawTextBold( text, btnX, ty, btnW, Graphics.GetColorOfRGB( TYPE_OFFER, 100, 200 ), 2 );
					btnG.PopFont();
				}, TYPE_PARTS_INFO, y - 2, apdat_.resGame_.seb[TYPE_ENTRY_RACE], 1, TYPE_COMPOSE_EXECUTE, view_.CheckTouch(3,0x00140000), 2 );
				surface.GameView.AddTouch( g, 3, touch[0], touch[1], touch[2], touch[3], 0x00140000, TouchOption.Create(1024) );
			}
			else if( type_ == TYPE_LVUP_RACE )
			{
				g.SetColor( 0,0,0 );
				// Level-up and regular screens use a command under touch group 2, not a group 3
				// button.
				int[]		touch		= DrawCommand( g, LT( "昇格する" ), TYPE_PARTS_INFO, y, 2, true, 10, true );
				surface.GameView.AddTouch( g, 2, touch[0], touch[1], touch[2], touch[3] );
			}
			else
			{
				g.SetColor( 0,0,0 );
				int[]		touch		= DrawCommand( g, LT( "参加する" ), TYPE_PARTS_INFO, y, 2, true, 10, true );
				surface.GameView.AddTouch( g, 2, touch[0], touch[1], touch[2], touch[3] );
			}
			
			//マッチレース詳細表示（ギミックから変更：2014夏）
			if( isMatchRaceEntry || isRivalRaceEntry )
			{
				//勝率値
				if( value1_ == -1 )
				{
					// value1_ -1 is the recompute signal set on paging. Match races calculate the
					// percentage, rivals read the stored one, and the displayed value restarts
					// from 0.
					if( isMatchRaceEntry )
					{
						value1_ = apdat_.GetWinningPercentage( entryData, matchRaceTeams_[index], road, weather, temperature, ryunIndex[1], null, null );
					}
					else
					{
						value1_ = entryData.winningPercent_;
					}
					value2_ = 0;
				}
				// The displayed value moves a third of the gap each frame, at least 1. From 0
				// toward 60 it goes 20, 33, 42, 48, 52, 54, 56, 57, 58, 59, 60.
				int					gap				= value1_ - value2_;
				if( gap > 0  )
				{
					value2_ += main.AppData.ClampMin( gap / 3, 1 );
				}
				if( gap < 0 )
				{
					value2_ += main.AppData.ClampMax( gap / 3, -1 );
				}
				//描画
				x				= dx + ( TYPE_PARTS_INFO - dx ) / 2;
				y				= size[6] + TYPE_EMPROY_GROUP + 5;
				//勝率（決定すると変わらないやつなので、実際の数値はキャッシュ）
				g.PushMatrix( Matrix.ScaleTemporary( 0.5f, 0.5f, 0f, 0f ) );
				apdat_.resGame_.DrawSebAnchor( g, x, y, TYPE_MEC_TRAINING_SELECT, 0, 34 );
				g.PopMatrix();
				// Percentages up to 30 and percentages from TYPE_TUNEUPD_MACHINE upward each use
				// their own digit image. Everything in between uses the default one.
				int					perImage		= TYPE_COMPENSATION;
				if( value1_ <= 30 )
				{
					perImage	= TYPE_NEW_ENTRY;
				}
				if( value1_ >= TYPE_TUNEUPD_MACHINE )
				{
					perImage	= TYPE_BOX_OPEN;
				}
				apdat_.DrawNumImage( g, perImage, "", value2_, ":", x, y + 4, 0, 34 );
				g.PushFont( 6 );
				g.SetColor( TYPE_OFFER, 100, 200 );
				g.DrawString( LT( "勝 率" ), x, y - 6, TYPE_DUMMY1 );
				g.PopFont();
			}
		}//エントリーデータあり
	}
}
}
