/*
 * Draws the game's shared HUD pieces (number strips, top bar, rank gauge, fuel/nitro boxes, fan
 * counts, levels and circuit icons) from resCom_/resGame_ sprite sheets, anchoring each one by
 * measuring its sprites first. It also records an online match result into save_.ints and the
 * match logs, then syncs the league point in save_.ints[82] with the server and saves.
 * SetPutSkillTrigger rolls idle "put" skills over a group's members, and CreateAudiences hands
 * spectator characters to type-0 races by level. The carpenter methods count office buildings and
 * bind the nearest free one to a construction site.
 */
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		public void DrawNumCC(Graphics g, int value, float x, float y, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			// Draws the number right to left: sprite 10 (the width measured as commaWidth) goes at
			// the far right, then each digit to its left. Every glyph is anchored TOP|RIGHT at
			// drawX/drawY, and the translation matrix supplies the running offset x. For value 305
			// with 3 figures, the order is sprite 10, then 5, 0 and 3, each one digit width
			// further left.
			int seb = 140;
			Matrix oldMatrix = g.GetLocalMatrix(null);
			int[] blockLink = resCom_.seb[seb].GetSprite(0, 0);
			// The 2 px taken off the sprite width packs the glyphs so they overlap slightly.
			float digiitWidth = blockLink[4] - 2;
			float digitHeight = blockLink[5];
			float commaWidth = resCom_.seb[seb].GetSprite(10, 0)[4] - 2;
			int figureNum = Util.GetNumFigures(value);

			float width = figureNum * digiitWidth + commaWidth - 0.1f;
			float height = digitHeight;
			float drawX = x;
			float drawY = y;
			// From here x/y hold the anchor offset relative to drawX/drawY, not screen positions.
			x = y = 0;
			if ((anchor & Graphics.HCENTER) != 0)
			{
				x = -width / 2;
			}
			else if ((anchor & Graphics.RIGHT) != 0)
			{
				x = -width;
			}
			
			if ((anchor & Graphics.VCENTER) != 0)
			{
				y = -height / 2;
			}
			else if ((anchor & Graphics.BOTTOM) != 0)
			{
				y = -height;
			}

			g.PushMatrix();
			// Start at the right edge of the whole strip, since glyphs are placed leftward from
			// it.
			x += width;
			g.SetMatrix(Matrix.Translate(x, y));
			resCom_.DrawSebAnchor(g, drawX, drawY, seb, 10, Graphics.TOP | Graphics.RIGHT);
			x -= commaWidth;
			int v = value;
			for (int i = 0; i < figureNum; i++)
			{
				g.SetMatrix(Matrix.Translate(x, y));
				resCom_.DrawSebAnchor(g, drawX, drawY, seb, v % 10, Graphics.TOP | Graphics.RIGHT);
				v = v / 10;
				x -= digiitWidth;
			}
			g.PopMatrix();
		}

		public void ProcessMatchRaceResult(data.EntryData entry)
		{
			// save_.ints[86] works as a once-only flag: any result already marked 1 is ignored, so
			// the score cannot be applied twice.
			if(save_.ints[86] == 1)
			{
				return;
			}
			// With no battle log, the result goes to the newest entry of matchLog_[1].
			game.multiplay.BattleLog battleLog = (battleMatchLog_ != null) ? battleMatchLog_ : matchLog_[1].Last();

			data.TeamData team = teamData_[entry.racers_[0][0]];
			data.Character chara = characters_[entry.racers_[0][2]];
			game.multiplay.OnlineTeam onlineTeam = team.onlineTeam_;

			// save_.ints[81] == 1 means the race was won, and only a win writes scores here.
			bool win = (save_.ints[81] == 1);
			if(win)
			{
				battleLog.result_ = 1;
				if(battleMatchLog_ == null)
				{
					int[] scores = GetLeagueResultScores(onlineTeam, true);
					battleLog.myScore_ = scores[0];
					battleLog.vsScore_ = scores[1];
				}
				else
				{
					// A repeated revenge first removes the revenge score it added last time, so
					// save_.ints[82] only ever holds the latest revenge score.
					if(battleLog.isRevenge_)
					{
						save_.ints[82] -= battleLog.revengeScore_;
					}
					
					int[] scores = GetLeagueResultScores(onlineTeam, true);
					battleLog.revengeScore_ = scores[0];
					save_.ints[82] += battleLog.revengeScore_;
				}
			}

			if(battleMatchLog_ == null)
			{
				// Ordinary matches add myScore_ (set above on a win, or whatever the log already
				// held) and keep the league point within 0..5000; for example, 4990 + 30 becomes
				// 5000.
				save_.ints[82] = Clamp(save_.ints[82] + battleLog.myScore_, 0, 5000);
			}

			// The result form (SubForm 128) is pushed only for flag value 0. Any other value still
			// gets marked 1 below without showing it.
			if(save_.ints[86] == 0)
			{
				form.SubForm subForm = new form.SubForm(128);
				subForm.entry_ = entry;
				subForm.battleLog_ = battleLog;
				subForm.onlineTeam_ = teamData_[entry.racers_[0][0]].onlineTeam_;
				Push(subForm);
			}
			save_.ints[86] = 1;
		}
		
		public void ConnectMatchRaceUpdate(bool getServerLog = true)
		{
			system.KairoService service = system.KairoService.GetInstance();

			// The order matters: local logs are updated, pending matches are sent, then server
			// logs are fetched, and only then is the league point re-read, so the server value
			// already includes what was just sent.
			UpdateMatchLog();
			
			// Up to three attempts. A success breaks out, and the third failure rethrows, so the
			// later steps and SaveGame are skipped.
			for(int i = 0; i < 3; i++)
			{
				try
				{
					SendMatch();
					break;
				}
				catch(Exception e)
				{
					if(kairo.common.cfg.Config.PRINT)
					{
						Log.Info(e);
					}
					if(i == 2)
					{
						throw e;
					}
				}
			}
			
			if(getServerLog)
			{
				for(int i = 0; i < 3; i++)
				{
					try
					{
						UpdateServerMatchLog();
						break;
					}
					catch(Exception e)
					{
						if(kairo.common.cfg.Config.PRINT)
						{
							Log.Info(e);
						}
						if(i == 2)
						{
							throw e;
						}
					}
				}
				
				for(int i = 0; i < 3; i++)
				{
					try
					{
						// Requests field "v0" (the server's league point) for this player's friend
						// id.
						kairo.unity.system.GameDataRecord sr = new kairo.unity.system.GameDataRecord(service.GetFriendIdInt(), 0, true);
						sr.Add("v0");
						
						sr = service.ConnectGameData(sr);
						
						// If the record doesn't exist, nothing changes and the loop still exits
						// through break.
						if(sr.Exist())
						{
							int leaguePoint = sr.GetInteger("v0");
							save_.ints[82] = leaguePoint;
							
							// Scores of logs in matchLog_[0] that are not yet decided are taken
							// back out of the server value, so the local point leaves out pending
							// matches.
							for(int j = 0; j < matchLog_[0].Count; j++)
							{
								game.multiplay.BattleLog battleLog = matchLog_[0][j];
								if(!battleLog.decision_)
								{
									save_.ints[82] -= battleLog.myScore_;
								}
							}
							// Any amount by which GetLeaguePoint falls outside 0..5000 is
							// corrected both locally and on the server. For example, -20 gives add
							// = 20 and sends "v0+20", while 5030 gives add = -30 and sends
							// "v0-30".
							int point = GetLeaguePoint();
							int add = 0;
							if(point < 0)
							{
								add = -point;
							}
							if(point > 5000)
							{
								add = 5000 - point;
							}
							save_.ints[82] += add;
							if(add != 0)
							{
								sr.Add("v0", "v0" + (add >= 0 ? "+" : "-") + Math.Abs(add));
								service.ConnectGameData(sr);
							}
						}
						break;
					}
					catch(Exception e)
					{
						if(kairo.common.cfg.Config.PRINT)
						{
							Log.Info(e);
						}
						if(i == 2)
						{
							throw e;
						}
					}
				}
			}
			
			// Reached only when every connection step succeeded or was skipped.
			base.SaveGame();
		}

		public void DrawCircuitIcon(Graphics g, int x, int y, data.EntryData entry, data.CircuitData circuit, bool name = false)
		{
			int icon = circuit.icon_;
			string text = circuit.place_;
			// World entries of type 1 or 7 show the country instead of the place, using the
			// country icon when one is set (not -1).
			if(entry != null)
			{
				if(entry.type_ == 1 || entry.type_ == 7)
				{
					if(entry.IsWorld())
					{
						if(circuit.countryIcon_ != -1)
						{
							icon = circuit.countryIcon_;
						}
						text = circuit.country_;
					}
				}
			}

			int[] icons = resCom_.seb[(int)res.SebConstSebid.DATA_CIRCUIT_ICON].GetSprite(0, 0);//サーキットのアイコン
			// The icon sheet has 8 icons per row, so icon 11 is cut from column 3, row 1 at (3*w,
			// 1*h).
			int ix = icon % 8;
			int iy = icon / 8;

			g.DrawImage(resCom_.img[icons[1]], x, y, ix * icons[4], iy * icons[5], icons[4], icons[5]);
			
			if(name)
			{
				float oldWidth = Graphics.GetOutlineWidth();
				// The outline width is global Graphics state, so it is saved here and put back
				// after the name is drawn.
				Graphics.SetOutlineWidth(0.5f);
				g.PushFont((int)res.FontIdWithOutline.CIRCUIT_NAME);
				
				g.SetColor(0xf3, 0xf4, 0xcc);
				// The 15.5 offset matches the base width in GetCircuitIconWidth. The text choice
				// there must stay the same as here, or layouts will be measured wrong.
				g.DrawStringBold(text, x + 15.5f, y + 3.8f, Graphics.GetColorOfRGB(0x29, 0x29, 0x44));
				g.PopFont();
				Graphics.SetOutlineWidth(oldWidth);
			}
		}

		public float GetCircuitIconWidth(Graphics g, data.EntryData entry, data.CircuitData circuit, bool name = false)
		{
			string text = circuit.place_;
			if(entry != null)
			{
				if(entry.type_ == 1 || entry.type_ == 7)
				{
					if(entry.IsWorld())
					{
						text = circuit.country_;
					}
				}
			}

			// Icon width only. The name's width is added when name is true, measured in the same
			// CIRCUIT_NAME font that DrawCircuitIcon uses.
			float width = 15.5f;
			
			if(name)
			{
				g.PushFont((int)res.FontIdWithOutline.CIRCUIT_NAME);
				width += g.StringWidthF(text);
				g.PopFont();
			}
			return width;
		}

		public int GetRetryCost()
		{
			return 50;
		}

		public void DrawTopBar(Graphics g, bool active, int point = -1, int barType = 0)
		{
			surface.GameView view = surface.GameView.GetInstance();
			// A negative point means the caller supplied none, so the current point from GetPoint
			// is shown.
			if(point < 0)
			{
				point = GetPoint();
			}
			resGame_.DrawSeb(g, 0, 0, (int)res.SebCsr.SYS_TOP_BAR, barType);

			// Bar type 0 is the full bar with funds, rank gauge, league points and money. Other
			// types draw the medal area starting at the bar's origin.
			if(barType == 0)
			{
			    resCom_.DrawSeb(g, 5, 3, (int)res.SebCom.SYS_YEN, (int)res.SebSysYen.YEN);

			    DrawNumImage(g, (int)res.SebConstSebid.SYS_NUMBER_LBO, save_.ints[(int)res.Property.RACE_TOP_BAR_FUNDS], 46, 2, 0, Graphics.TOP | Graphics.RIGHT);

		    	DrawRankGauge(g, 4, 13, 44, save_.ints[SLOT_RANK_POINT], GetNextRankPoint());
			}
			
		    int addX = 0;
		    int addY = 0;
		    if(barType == 0)
		    {
			    addX = 53;
				addY = 2;
		    }
		    
		    int addX2 = addX + 4;
			// メダルアイコン
			g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f));
			DrawMedal(g, addX2 - 1, addY + 1.5f, 0.5f);
			g.PopMatrix();
			
			// メダル個数
			int medal = GetMedal();
			// The medal number shrinks to fit about 25 px, at 8 px per figure, and never goes
			// above 0.92. Three figures give 25/24 and are capped at 0.92; four give 25/32 ≈ 0.78.
			float sa = 25.0f / (Util.GetNumFigures(medal) * 8);
			if(sa > 0.92f)
			{
				sa = 0.92f;
			}
			g.PushMatrix(Matrix.ScaleTemporary(sa, sa));
			DrawNumImage(g, (int)res.SebConstSebid.SYS_NUMBER_MEDAL, medal, addX2 + 37, addY + 8, 0, Graphics.VCENTER | Graphics.RIGHT);
			g.PopMatrix();

			if(barType == 0)
			{
				addX2 = 116;
				// LBP アイコン
				g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f));
			    resCom_.DrawSeb(g, addX2, addY + 2, (int)res.SebCom.SYS_TOP_LBP_ICON);
			    g.PopMatrix();

				// LBP
				g.PushMatrix(Matrix.ScaleTemporary(0.92f, 0.92f));
		   		DrawNumImage(g, (int)res.SebConstSebid.SYS_NUMBER_LEAGUE, point, addX2 + 39, addY + 2.5f, 0, Graphics.TOP | Graphics.RIGHT);
			    g.PopMatrix();
			}

			// Only an active bar gets the menu arrow and a 58x16 touch area (CSR_MENU slot 3),
			// which is lit with translucent white while touched.
			if(active)
			{
				int x = addX + 49;
				int y = addY + 8;
			    resCom_.DrawSebAnchor(g, x, y, (int)res.SebCsr.SYS_TOP_BAR_ARROW, 1, Graphics.VCENTER | Graphics.HCENTER);
				   
				if(view.CheckTouch((int)res.Touch.CSR_MENU, 3))
				{
					g.SetColor(255, 255, 255, 128);
					g.FillRect(addX, addY, 58, 16);
				}
				
				surface.GameView.AddTouch(g, (int)res.Touch.CSR_MENU, addX, addY, 58, 16, 3, TouchOption.Create(FLAG_LOTTEY));
			}

			if(barType == 0)
			{
				g.PushFont((int)res.FontId.SLOT);
				// Money from save_.lngs[0] is shown red when negative, right-aligned in a 70 px
				// box ending 9 px from the right edge of the game area.
				if(save_.lngs[0] >= 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 0 , 0));
				}
				g.DrawText(form.MyFormBase.YEN(save_.lngs[0]), view.GetGameWidth() - 9 - 70, 5, 70, Graphics.TOP | Graphics.RIGHT);
				g.PopFont();
			}
		}

		public void DrawRankGauge(Graphics g, float x, float y, int width, int value, int max, int add = 0)
		{
			// A non-positive max would give no usable ratio, so the gauge is drawn as full (100 of
			// 100).
			if(max <= 0)
			{
				value = max = 100;
			}
			
			Seb seb = resCom_.seb[(int)res.Seb.GAUGE_RANK];
			Image[] image = resCom_.img;
			int height = seb.GetSprite((int)res.SebGaugeRank.FRAME, 0)[5];
			int left = seb.GetSprite((int)res.SebGaugeRank.LEFT, 0)[4];
			int right = seb.GetSprite((int)res.SebGaugeRank.RIGHT, 0)[4];
			// Drawn in three parts: the left and right caps at the ends, and the FRAME sprite
			// repeated over the remaining width - left - right.
			seb.DrawFrame(g, x, y, image, (int)res.SebGaugeRank.LEFT, -1);
			seb.DrawFrame(g, x + width - right, y, image, (int)res.SebGaugeRank.RIGHT, -1);
			
			DrawSebRepeat(g, resCom_, x + left, y, (int)res.Seb.GAUGE_RANK, (int)res.SebGaugeRank.FRAME, width - left - right);
			// Moves y down so the fill sprites (sprite 3's height) sit vertically centred inside
			// the frame.
			y = y + (height - seb.GetSprite(3, 0)[5]) / 2;

			int nextRankPoint = GetNextRankPoint();
			// Once value + add reaches the next rank threshold, the whole inner width is drawn as
			// MAX_LOCK. A threshold of -1 never triggers this.
			if(nextRankPoint != -1 && nextRankPoint <= value + add)
			{
				DrawSebRepeat(g, resCom_, x + left, y, (int)res.Seb.GAUGE_RANK, (int)res.SebGaugeRank.MAX_LOCK, 	width - left - right);
			}
			else
			{
				int preWidth = 0;
				if(add > 0)
				{
					// The pending amount (value + add) is drawn first in PRE_COLOR. The current
					// value is then drawn over it in GAUGE, so only the gained part shows in the
					// pre-colour.
					preWidth = kairo.unity.graph.Graph.Easing((int)res.Ease.LIN_NON, width - left - right, max, (value + add), 0);
				}
				if(preWidth > 0)
				{
					DrawSebRepeat(g, resCom_, x + left, y, (int)res.Seb.GAUGE_RANK, (int)res.SebGaugeRank.PRE_COLOR, preWidth);
				}
				
				preWidth = 0;
				if(value > 0)
				{
					preWidth = kairo.unity.graph.Graph.Easing((int)res.Ease.LIN_NON, width - left - right, max, value, 0);
				}
				if(preWidth > 0)
				{
					DrawSebRepeat(g, resCom_, x + left, y, (int)res.Seb.GAUGE_RANK, (int)res.SebGaugeRank.GAUGE, preWidth);
				}
			}
		}

		public void DrawFuelNitroBox(Graphics g, int x, int y, int width, int value, int max, int chip, bool plus, int anchor = Graphics.TOP|Graphics.LEFT)
		{
			surface.GameView view = surface.GameView.GetInstance();
			int seb = 0;
			int sprite = 0;
			int touch = 0;
			data.ItemData item = null;
			// The chip picks the icon sheet, fill sprite, touch slot and item. Fuel, nitro and the
			// grain tank use item indices 3, 4 and 5.
			if(chip == (int)res.DataChipModel.FUEL)
			{
				seb = (int)res.SebCsr.SYS_BOX_FUEL;
				sprite = 3;
				touch = 0;
				item = itemData_[3];
			}
			if(chip == (int)res.DataChipModel.NITRO)
			{
				seb = (int)res.SebCsr.SYS_BOX_NITROS;
				sprite = 4;
				touch = 1;
				item = itemData_[4];
			}
			if(chip == CHIP_GRAIN_TANK)
			{
				seb = (int)res.SebCsr.SYS_BOX_BIO;
				sprite = 5;
				touch = 2;
				item = itemData_[5];
			}
			
			Seb bg = resCom_.seb[(int)res.Seb.BOX_FUEL];
			// Counts digits plus one separator per three digits. For example, max 12000 gives 5 +
			// 1 = 6.
			int numFigure = Util.GetNumFigures(max);
			numFigure += (numFigure - 1) / 3;
			// Minimum width: (2n + 1) half-width digits for the half-scale value/max text, plus 3
			// px and both end caps.
			int chipWidthMin = (int)((numFigure * 2 + 1) * resCom_.seb[(int)res.Seb.T_L_FUEL].GetBoundingRect(0)[2] * 0.5f) + 3 + bg.GetSprite(0, 0)[4] + bg.GetSprite(2, 0)[4];
			if(width < chipWidthMin)
			{
				width = chipWidthMin;
			}

			int[] pos = Graphics.GetAnchorPosition(x, y, width, bg.GetBoundingRect()[3], anchor);
			int gauge = width - bg.GetSprite(0, 0)[4] - bg.GetSprite(2, 0)[4];
			int height = bg.GetSprite(0, 0)[5];
			
			int onceX = pos[0];
			int onceY = pos[1];
			x = onceX;
			y = onceY;
			bg.DrawFrame(g, x, y, resCom_.img, 0, -1);
			
			g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
			resGame_.DrawSebAnchor(g, x + 7.5f, y + 6.5f, seb, 0, Graphics.VCENTER|Graphics.HCENTER);
			g.PopMatrix();
			x += bg.GetSprite(0, 0)[4];
			
			DrawSebRepeat(g, resCom_, x, y, (int)res.Seb.BOX_FUEL, (int)res.SebCsr.SYS_BOX_BODY, gauge);

			int ratio = 0;
			if(value > 0)
			{
				// The fill is scaled on value - 1 over max - 1, and a value of 0 or less draws no
				// fill.
				ratio = kairo.unity.graph.Graph.Easing((int)res.Ease.LIN_NON, gauge, (int)(max - 1), (int)(value - 1), 0);
			}
			DrawSebRepeat(g, resCom_, x, y + 2, (int)res.Seb.BOX_FUEL, sprite, ratio);

			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
			// The value/max text is drawn at half scale, anchored to the bottom-right of the
			// gauge.
			DrawNumFuelMax(g, value, max, x + gauge - 2, y + 11, item, Graphics.BOTTOM | Graphics.RIGHT);
			g.PopMatrix();

			x += gauge;
			bg.DrawFrame(g, x, y, resCom_.img, 2, -1);
			
			if(plus)
			{
				int ix = x + 6;
				int iy = y + 7;
			    resCom_.DrawSebAnchor(g, ix, iy, (int)res.SebCsr.SYS_TOP_BAR_ARROW, 0, Graphics.VCENTER | Graphics.HCENTER);
				// When plus is set, the whole box is one touch target in the CSR_MENU group, using
				// the chip's touch slot.
				surface.GameView.AddTouch(g, (int)res.Touch.CSR_MENU, onceX, onceY, width, height, touch, TouchOption.Create(FLAG_LOTTEY));
			}
			if(plus)
			{
				if(view.CheckTouch((int)res.Touch.CSR_MENU, touch))
				{
				    g.SetColor(255, 255, 255, 128);
				    g.FillRect(onceX, onceY, width, height);
				}
			}
		}

		/// <summary>
		/// マップ上に、放置する技がある場合は考慮します。
		/// </summary>
		public void SetPutSkillTrigger(params int[] skillIds)
		{
			foreach(game.Group group in groups_)
			{
				// Each group is rolled on its own, so several groups can each fire a skill in the
				// same call.
				SetPutSkillTrigger(group, skillIds);
			}
		}

		/// <summary>
		/// マップ上に、放置する技がある場合は考慮します。
		/// </summary>
		public data.Character SetPutSkillTrigger(game.Group group, params int[] skillIds)
		{
			// Uses all of the group's members. The group also supplies the driver checked for
			// skills 113 and 116.
			return SetPutSkillTrigger(group, group.GetMembers(), skillIds);
		}
		
		public data.Character SetPutSkillTrigger(game.Group group, data.Character[] members, params int[] skillIds)
		{
			// Tries each skillId in order and returns the first member who triggers one, or null
			// when none does. A trigger either reserves a delayed skill on that member or stamps
			// the skill's last use time.
			long time = GetTimeMillis();

			data.Character driver = null;
			if(group != null)
			{
				driver = group.GetDriver();
			}
		    
            List<int> usedSkillIds = new List<int>();

			int reserveSkill = -1;
			// If any member already holds a reserved skill that passes Check(4), all other
			// Check(4) skills are skipped below, so only one such skill is waiting at a time.
			foreach(data.Character member in members)
			{
				if(member.reservePutSKillId_ != -1)
				{
					if(skillData_[member.reservePutSKillId_].Check(4))
					{
						reserveSkill = member.reservePutSKillId_;
						break;
					}
				}
			}

			foreach(int skillId in skillIds)
			{
				data.SkillData skill = skillData_[skillId];

				if(skillId == 116)
				{
					// Skill 116 is tried only while the driver's energy is below its maximum.
					if(driver == null || driver.energy_ >= driver.GetEnergyMax())
					{
						continue;
					}
				}

				if(skillId == 113)
				{
					// Skill 113 is tried only when the driver's aura level is below 4 and no
					// delayed aura is pending.
					if(driver == null || driver.auraLevel_ >= 4 || driver.delayAuraLevel_ != -1)
					{
						continue;
					}
				}

				if(skill.Check(4))
				{
					if(reserveSkill != -1)
					{
						continue;
					}
				}

				List<int[]> pairs = new List<int[]>();
				foreach(data.Character member in members)
				{
					if(member.reservePutSKillId_ != -1)
					{
						continue;
					}
				    
					// Candidates need a positive level in this skill, no reservation of their own,
					// and a skill not flagged debug_. Skill 117 also needs a next-exp value other
					// than -1.
					if(skill.debug_ || member.skillLevels_[skillId] <= 0)
					{
						continue;
					}

					if(skillId == 117 && member.GetNextExp() == -1)
					{
						continue;
					}
                    
					int per = member.GetSkillValue(skill, false);
					if(per > 0)
					{
						pairs.Add(new int[] { member.id_, per });
					}
				}
				// Bubble sort of the candidates into descending order of skill value, so the
				// strongest member gets the full weight below.
				for(int i = 0; i < pairs.Count - 1; i++)
				{
					for(int j = pairs.Count - 1; j > i; j--)
					{
						if(pairs[j - 1][1] < pairs[j][1])
						{
							Util.ArrayChange(pairs, j - 1, j);
						}
					}
				}
			    // これは、キャラ毎に、放置系の技の発動確率を下げるのに必要です。
				int nowPut = 100;
				int populationSum = 0;
				for(int i = 0; i < pairs.Count; i++)
				{
					if(!characters_[pairs[i][0]].CheckPutInterval(skill))
					{
						pairs[i][1] = 0;
					}
					else
					{
						// Each rank's share halves: 100%, 50%, 25%, and so on, with at least 1 per
						// eligible member. Values 30, 20 and 10 give 30 + 10 + 2 = 42. A member
						// still inside its interval adds nothing, but still uses up a halving
						// step.
						populationSum += ClampMin(pairs[i][1] * nowPut / 100, 1);
					}
					nowPut = nowPut * 50 / 100;
				}
				if(skillId == 113)
				{
					if(driver.auraLevel_ != -1)
					{
						// Every aura level from -1 upward cuts the chance to 75%, auraLevel_ + 1
						// times. At level 1, 42 becomes 31 and then 23.
						for(int i = 0; i < driver.auraLevel_ + 1; i++)
						{
							populationSum = populationSum * 75 / 100;
						}
					}
				}

				// The roll against populationSum decides whether anyone fires. Who fires is then
				// picked by the raw skill values, where zeroed members have no weight: with 30, 0
				// and 10, a roll below 30 picks the first, otherwise the third.
				if(Util.Random(100) < populationSum)
				{
	                populationSum = 0;
	                for (int i = 0; i < pairs.Count; i++)
	                {
		                populationSum += pairs[i][1];
	                }
	                int ran = Util.Random(populationSum);
					populationSum = 0;
					for(int i = 0; i < pairs.Count; i++)
					{
						populationSum += pairs[i][1];
						if(ran < populationSum)
						{
							data.Character put = characters_[pairs[i][0]];
							// Skills 116, 113 and 117 don't fire at once. They are reserved on the
							// member with a delay of 40 plus Util.Random(20).
							if(skillId == 116 || skillId == 113 || skillId == 117)
							{
								put.reservePutSKillId_ = skillId;
								put.reservePutSkillDelay_ = 40 + Util.Random(20);
							}
							else
							{
								put.lastPutSkillTime_[skillId] = GetTimeMillis();
							}
                            return put;
						}
					}
				}
			}
			return null;
		}

		public void CreateAudiences()
		{
			// Races are the type-0 entries, sorted by ascending level_. A race's position in this
			// list becomes its 0..100 level percentile.
			List<data.EntryData> races = new List<data.EntryData>();
			foreach(data.EntryData entry in entryData_)
			{
				if(entry == null)
				{
					continue;
				}

				if(entry.type_ == 0)
				{
					races.Add(entry);
				}
			}
			for(int i = 0; i < races.Count - 1; i++)
			{
				for(int j = races.Count - 1; j > i; j--)
				{
					if(races[j - 1].level_ > races[j].level_)
					{
						Util.ArrayChange(races, j - 1, j);
					}
				}
			}

			List<data.Character> actors = new List<data.Character>();
		    foreach(data.Character chara in characters_)
			{
				if(chara == null)
				{
					continue;
				}
				
				// Spectator candidates are characters passing Check(128), sorted by ascending
				// audienceHope_.
				if(chara.Check(128))
				{
					actors.Add(chara);
				}
			}
			for(int i = 0; i < actors.Count - 1; i++)
			{
				for(int j = actors.Count - 1; j > i; j--)
				{
					if(actors[j - 1].audienceHope_ > actors[j].audienceHope_)
					{
						Util.ArrayChange(actors, j - 1, j);
					}
				}
			}

			/** 每個 **/
			int[][] cnts = new int[actors.Count][];
			for(int i = 0; i < cnts.Length; i++)
			{
				cnts[i] = new int[5];
				cnts[i][0] = actors[i].id_;
				cnts[i][1] = 0;
				cnts[i][2] = 0;
				cnts[i][3] = i * 100 / actors.Count;
			}
			foreach(data.EntryData entry in entryData_)
			{
				if(entry == null)
				{
					continue;
				}
				foreach(int id in entry.audiences_)
				{
					foreach(int[] cnt in cnts)
					{
						if(cnt[0] == id)
						{
							cnt[2]++;
						}
					}
				}
			}
		    
			for(int i = 0; i < races.Count; i++)
			{
				data.EntryData race = races[i];
				
				int oldActor = 0;
				for(int j = 0; j < race.audiences_.Length; j++)
				{
					if(characters_[race.audiences_[j]].Check(128))
					{
						oldActor++;
					}
				}
				
				// Adds 2 or 3 slots, then ClampMax limits the audience to 3.
				int newAudienceNum = race.audiences_.Length + 2 + Util.Random(2);
				newAudienceNum = ClampMax(newAudienceNum, 3);
				int oldAudienceNum = race.audiences_.Length;
				int[] newAudience = new int[newAudienceNum];
				System.Array.Copy(race.audiences_, 0, newAudience, 0, race.audiences_.Length);
				race.audiences_ = newAudience;

				int deep = 10;
				for(int j = oldAudienceNum; j < newAudienceNum; j++)
				{
					// Target percentile: race rank, plus 10 per actor already watching, minus 10,
					// never below 0. With 4 races, race 2 with one actor gives 50 + 10 - 10 = 50.
					int target = ClampMin((i * 100 / races.Count) + (oldActor * 10 ) - 10, 0);
					// 例の用リスト
					for(int k = 0; k < cnts.Length; k++)
					{
						data.Character tester = characters_[cnts[k][0]];
						int testerLevel = cnts[k][3];
						
						cnts[k][1] = 0;
						// Anyone already watching 3 or more races scores 0 and cannot be chosen.
						if(cnts[k][2] >= 3)
						{
							continue;
						}
						
						// Closeness to the target: candidates above it lose 1 point per
						// percentile, those below lose 2. For target 50, a candidate at 70 scores
						// 80 and one at 30 scores 60.
						if(target <= testerLevel)
						{
							cnts[k][1] = ClampMin(100 - Math.Abs(target - testerLevel), 0);
						}
						else
						{
							cnts[k][1] = ClampMin(100 - Math.Abs(target - testerLevel) * 2, 0);
						}
					}
					
					for(int k = 0; k < cnts.Length - 1; k++)
					{
						for(int l = cnts.Length - 1; l > k; l--)
						{
							if(cnts[l - 1][1] < cnts[l][1])
							{
								Util.ArrayChange(cnts, l - 1, l);
							}
						}
					}
					// Finds the score at the deep-percent position of the descending list, moves v
					// to the last index holding that score, and picks at random from 0..v. With 20
					// candidates and deep 10, the score at index 2 sets the cut.
					int v = cnts[Math.Min((cnts.Length * deep) / 100, cnts.Length - 1)][1];
					for(int k = cnts.Length - 1; k >= 0; k--)
					{
						if(cnts[k][1] == v)
						{
							v = k;
							break;
						}
					}
					int select = Util.Random(v + 1);

					bool redo = true;
					for(int k = 0; k < j; k++)
					{
						data.Character oldTester = characters_[race.audiences_[k]];
						data.Character newTester = characters_[cnts[select][0]];
						// Despite its name, redo false means the pick is rejected: the same
						// character, or someone with the same audienceHope_, is already in this
						// race.
						if(oldTester == newTester || (oldTester.audienceHope_ == newTester.audienceHope_))
						{
							redo = false;
						}
					}
					if(!redo)
					{
                        // A rejected pick retries the same slot with a pool 10% deeper. An
                        // accepted pick resets the depth to 10.
                        j--;
                        deep += 10;
					}
					else
					{
					    race.audiences_[j] = cnts[select][0];
					    cnts[select][2]++;
						oldActor++;
                        deep = 10;
					}
				}
			}

			// Re-sorts the candidates by hope percentile, so unplaced ones are handled from lowest
			// to highest.
			for(int i = 0; i < cnts.Length - 1; i++)
			{
				for(int j = cnts.Length - 1; j > i; j--)
				{
					if(cnts[j - 1][3] > cnts[j][3])
					{
						Util.ArrayChange(cnts, j - 1, j);
					}
				}
			}
			int[] ccnts = new int[races.Count];
			for(int i = 0; i < cnts.Length; i++)
			{
				// Second pass: every candidate who still watches no race gets one seat, picked by
				// weight from ccnts.
				if(cnts[i][2] > 0)
				{
					continue;
				}
				data.Character chara = characters_[cnts[i][0]];
				Util.ArrayInit(ccnts, 0);
				data.EntryData race;
				for(int j = 0; j < races.Count; j++)
				{
					race = races[j];
					
					bool already = false;
					foreach(int id in race.audiences_)
					{
						if(characters_[id].audienceHope_ == chara.audienceHope_)
						{
							already = true;
						}
					}
					if(already)
					{
						continue;
					}
					
					int newCnts = 0;
					// A race under 3 spectators has weight 10000. A full race has 5000 only if one
					// of its spectators watches 2 or more races and so can be removed; otherwise
					// it is skipped.
					if(race.audiences_.Length < 3)
					{
						newCnts = 10000;
					}
					else
					{
						foreach(int id in race.audiences_)
						{
							foreach(int[] cnt in cnts)
							{
								if(cnt[0] == id && cnt[2] >= 2)
								{
									newCnts = 5000;
								}
							}
						}
					}
					if(newCnts <= 0)
					{
						continue;
					}
					
					int raceLevel = j * 100 / races.Count;
					int targetLevel = cnts[i][3];
					
					// Weight drops 2% per percentile when the race is at or below the candidate's
					// level, and 4% when above. Race 25 against candidate 40 keeps 70%.
					if(raceLevel <= targetLevel)
					{
						newCnts = newCnts * ClampMin(100 - Math.Abs(raceLevel - targetLevel) * 2, 0) / 100;
					}
					else
					{
						newCnts = newCnts * ClampMin(100 - Math.Abs(raceLevel - targetLevel) * 4, 0) / 100;
					}
					ccnts[j] = newCnts;
				}
				int sel = Util.RandomChoice(ccnts);
				
				race = races[sel];
				// In a full race, one spectator who watches 2 or more races is removed at random
				// to make room.
				if(race.audiences_.Length >= 3)
				{
					List<int> aliveLv2 = new List<int>();
					for(int j = 0; j < race.audiences_.Length; j++)
					{
						foreach(int[] cnt in cnts)
						{
							if(cnt[0] == race.audiences_[j] && cnt[2] >= 2)
							{
								aliveLv2.Add(j);
							}
						}
					}
					int RanRemove = aliveLv2[Util.Random(aliveLv2.Count)];
					race.audiences_ = Util.ArrayRemove(race.audiences_, RanRemove);
				}
				race.audiences_ = Util.ArrayExpand(race.audiences_, race.audiences_.Length + 1);
				race.audiences_[race.audiences_.Length - 1] = chara.id_;
				foreach(int[] cnt in cnts)
				{
					if(cnt[0] == chara.id_)
					{
						cnt[2]++;
					}
				}
			}

			foreach(data.EntryData race in entryData_)
			{
				if(race == null || race.audiences_.Length == 0)
				{
					continue;
				}

				// Each non-empty audience is sorted, and Util.Random is reseeded from the current
				// time when done.
				race.SortAudiences();
			}
			Util.Randomize(java.lang.JSystem.CurrentTimeMillis());
		}

		public void DrawFans(Graphics g, float x, float y, data.Character chara, int fan, float scale = 1f, int anchor = -1)
		{
			int seb = 118;
			Seb s = resCom_.seb[seb];
			
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
			// Three layouts: a single sprite when fans are at their maximum, a SKIP_NO_ACTORS
			// sprite for characters failing Check(128), and otherwise "fans, FANS_STR, max" with a
			// JP suffix only in Japanese.
			if(chara.fans_ >= chara.GetFansMax())
			{
				float widthF = resCom_.seb[(int)res.Seb.FANS_CHARACTER_NUM].GetBoundingRect(0)[2] * scale;
				float[] posi = Graphics.GetAnchorPositionF(x, y, widthF, 0, anchor);
				resCom_.DrawSeb(g, posi[0], posi[1] + 0.5f * scale, (int)res.Seb.FANS_CHARACTER_NUM);
			}
			else if(!chara.Check(128))
			{
				float width = s.GetBoundingRect((int)res.SebFans.SKIP_NO_ACTORS)[2] * scale;
				float[] posi = Graphics.GetAnchorPositionF(x, y, width, 0, anchor);
				resCom_.DrawSeb(g, posi[0], posi[1], seb, (int)res.SebFans.SKIP_NO_ACTORS);
			}
			else
			{
				float fanIconWidth = s.GetBoundingRect(0)[2] * Util.GetNumFigures(fan) * scale;
				float fanIconMarginRight = 2 * scale;
				
				float fanTextWidth = s.GetBoundingRect((int)res.SebFans.FANS_STR)[2] * scale;
				float fanTextMarginRight = 2 * scale;
				
				float fanIconMaxWidth = s.GetBoundingRect(0)[2] * Util.GetNumFigures(chara.GetFansMax()) * scale;
				float jpMargin = kairo.unity.util.Language.Japanese() ? 2 * scale : 0;
				float jpWidth = kairo.unity.util.Language.Japanese() ? s.GetBoundingRect((int)res.SebFans.JP)[2] * scale : 0;
				
				// The total width is summed only so GetAnchorPositionF can place the row's left
				// edge for the given anchor.
				float width = fanIconWidth + fanIconMarginRight + fanTextWidth + fanTextMarginRight + fanIconMaxWidth + jpMargin + jpWidth;
				float[] posi = Graphics.GetAnchorPositionF(x, y, width, 0, anchor);
				DrawNumImage(g, seb, fan, posi[0], posi[1], 0);
				posi[0] += fanIconWidth + fanIconMarginRight;
				resCom_.DrawSeb(g, posi[0], posi[1], seb, (int)res.SebFans.FANS_STR);
				posi[0] += fanTextWidth + fanTextMarginRight;
				DrawNumImage(g, seb, chara.GetFansMax(), posi[0], posi[1], 0);
				posi[0] += fanIconMaxWidth + jpMargin;
				if(kairo.unity.util.Language.Japanese())
				{
					resCom_.DrawSeb(g, posi[0], posi[1] + 1, seb, (int)res.SebFans.JP);
				}
			}
			g.PopMatrix();
		}
		
		public void DrawLevel(Graphics g, int x, int y, game.Car car, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, car, null, null, level, false, anchor);
		}
		
		public void DrawLevel(Graphics g, int x, int y, game.CarKit car, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, null, car, null, level, false, anchor);
		}
		
		public void DrawLevel(Graphics g, int x, int y, game.Parts car, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, null, null, car, level, false, anchor);
		}

		public void DrawLevel(Graphics g, int x, int y, data.ChipModel model, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, null, null, null, level, false, anchor);
		}
		
		public void DrawMiniLevel(Graphics g, int x, int y, game.Car car, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, car, null, null, level, true, anchor);
		}

		public void DrawMiniLevel(Graphics g, int x, int y, game.Parts parts, int level = -1, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			DrawLevel(g, x, y, null, null, parts, level, true, anchor);
		}
		
		/// <summary>
		/// A level of -1 means the level comes from the object. The object is picked by priority
		/// car, then parts, then kit. Parts without a level draw nothing.
		/// </summary>
		public void DrawLevel(Graphics g, int x, int y, game.Car car, game.CarKit kit, game.Parts parts, int level = -1, bool mini = false, int anchor = Graphics.TOP | Graphics.LEFT)
		{
			int levelMax = -1;
			if(car != null)
			{
				if(level == -1)
				{
					level = car.level_;
				}
				levelMax = car.GetLevelMax();
			}
			else if(parts != null)
			{
				if(level == -1)
				{
					level = parts.level_;
				}
				if(!parts.HasLevel())
				{
					return;
				}
				levelMax = parts.GetLevelMax();
			}
			else if(kit != null)
			{
				if(level == -1)
				{
					level = kit.level_;
				}
				levelMax = kit.GetLevelMax();
			}
			
			int seb = mini ? (int)res.SebConstSebid.NUMBER_CAR_LEVEL_MINI : (int)res.SebConstSebid.NUMBER_CAR_LEVEL;
			
			int digitWidth = resCom_.seb[seb].GetBoundingRect()[2];
			int digitHeight = resCom_.seb[seb].GetBoundingRect()[3];
			int width = digitWidth * Util.GetNumFigures(level);
			int[] pos = Graphics.GetAnchorPosition(x, y, width, digitHeight, anchor);
			
			// When the level has reached levelMax (not -1), a MENU_HYPER mark is centred above the
			// number.
			if(levelMax != -1 && levelMax <= level)
			{
				resCom_.DrawSebAnchor(g, pos[0] + width / 2, pos[1] - 1, (int)res.SebCsr.MENU_HYPER, Graphics.HCENTER|Graphics.BOTTOM);
			}
			DrawNumImage(g, seb, level, pos[0], pos[1], 0, Graphics.TOP | Graphics.LEFT);
		}
		
		public int GetCarpenters()
		{
			int num = 0;
			// Counts carpenter offices that are finished, i.e. not under construction themselves.
			for(int i = 0; i < mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++)
			{
				if(!mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE][i].IsConstructing())
				{
					num++;
				}
			}
			return num;
		}
		
		public int GetIdleCarpenters()
		{
			int num = 0;
			for(int i = 0; i < mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++)
			{
				game.map.Building building = mapFactory_.modelBuildings_[CHIP_CARPENTER_OFFICE][i];
				// An idle office is finished and has no construction site assigned.
				if(!building.IsConstructing() && building.constructionSite_ == null)
				{
					num++;
				}
			}
			return num;
		}
		
		public void StartConstruction(game.map.Building b)
		{
		    if(b == null)
		    {
		    	return;
		    }
		    
		    game.map.Map map = b.map_;
			// Picks the free office closest to the site by grid (Manhattan) distance. An office at
			// (3,5) and a site at (6,1) are 7 apart, and on a tie the first one found is kept.
			// Only constructionSite_ is checked here, not IsConstructing.
			int min = int.MaxValue;
			game.map.Building target = null;
			// 大工さんの選別
			for(int i = 0; i < map.modelBuildings_[CHIP_CARPENTER_OFFICE].Count; i++)
			{
				game.map.Building builder = map.modelBuildings_[CHIP_CARPENTER_OFFICE][i];
				if(builder.constructionSite_ != null)
				{
					continue;
				}
				
				int dist = Math.Abs(builder.mapchip_.GetXi() - b.mapchip_.GetXi()) + Math.Abs(builder.mapchip_.GetYi() - b.mapchip_.GetYi());
				if(dist < min)
				{
				    min = dist;
				    target = builder;
				}
			}

			// If every office is busy, the site is left without a carpenter.
			if(target != null)
			{
				target.constructionSite_ = b;
			}
		}
	}
}
