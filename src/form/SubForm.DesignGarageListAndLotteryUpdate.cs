/*
 * Per-frame update handlers for several SubForm screen types. Each returns true to keep running,
 * or the result of Push or Pop when it opens a child form or closes itself. Handlers that open a
 * child keep it in dialog_ and check it first on a later frame: they read its result or page, then
 * clear it. The design handler runs a timed state machine over list1_, list2_, ary1_, ary2_ and
 * qlist1_ as set up by TYPE_DESIGN_Init. The garage list switches between garage slots and the
 * dataTable_ pages. The lottery handler steps through a mode_ machine driven by lotMan_.
 */
namespace form
{

public partial class SubForm : MyFormBase, java.lang.JRunnable
{
	/// <summary>
	/// After the upgrade child returns, points the selection at the technology it was showing and,
	/// on result 0, starts the lab task before closing with that result. Otherwise Enter opens the
	/// upgrade child for the selected technology.
	/// </summary>
	private bool TYPE_TECHNOLOGY_Update()
	{
		if (dialog_ != null)
		{
			if (dialog_.type_ == TYPE_TECH_UPGRADE)
			{
				// The child pages through its own copy of the ids, so its current id is looked up
				// again here; if the id is not in list1_, select_ keeps its old value.
				int id = dialog_.list1_[dialog_.page_];
				for (int i = 0; i < list1_.Length; i++)
				{
					if (list1_[i] == id)
						select_ = i;
				}
				ScrollUpdate(list1_.Length, 6);
				if (dialog_.result_ == 0)
				{
					// Reads list1_[select_] after the remap, so the task runs for the technology
					// the child had on screen.
					data.TechnologyData d = apdat_.technologyData_[list1_[select_]];
					
					game.LaboTask task = building_.laboTask_;
					// The task is reset with the technology, given its computed work time and only
					// then started; Start has to come last.
					task.Init(0, new game.DataPack(d));
					task.AddWorkTaskTechnology(game.LaboTask.GetWorkTimeTechnology(d));
					task.Start();
					
					apdat_.PlaySe(TYPE_RESEARCH_GROUP);
					
					// dialog_ is not cleared on this path because the whole form closes.
					return Pop(dialog_.result_);
				}
			}
			// Any other outcome drops the child, and normal list input runs in the same frame.
			dialog_ = null;
		}
		
		game.Store st = game.Store.GetInstance();

		ScrollControl(list1_.Length, 6);
		
		data.ItemData d2 = apdat_.itemData_[200];
		
		if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
		{
			// A -1 entry in list1_ has no technology, so Enter does nothing on it.
			int id = list1_[select_];
			if (id != -1)
			{
				data.TechnologyData d = apdat_.technologyData_[id];
				// A technology already at its level limit ignores Enter; no upgrade form is
				// opened.
				if (d.level_ < d.GetLevelLimit(null))
				{
					dialog_ = new SubForm(TYPE_TECH_UPGRADE);
					dialog_.building_ = building_;
					dialog_.technology_ = d;
					return Push(dialog_);
				}
			}
		}
		else if (apdat_.IsPushSoftLabel(3))
			return Pop();
		
		return true;
	}
	
	/// <summary>
	/// Row 0 steps value1_ by a tenth of the nitro maximum and clamps it between list1_[0] and
	/// list1_[1]; Enter on row 1 closes with the change. Soft label 3 closes with 0.
	/// </summary>
	private bool TYPE_NITRO_CHARGE_Update()
	{
		
		if (select_ == 0)
		{
			// Integer division: a maximum of 250 gives steps of 25, and a maximum below 10 gives a
			// step of 0, so the arrows then do nothing.
			int add = car_.GetNitroMax() / 10;
			
			int v = 0;
			if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_LEFT))
				v = -add;
			// Checked after left, so right wins when both keys repeat in the same frame.
			if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_RIGHT))
				v = add;
			
			value1_ = main.AppData.Clamp(value1_ + v, list1_[0], list1_[1]);
		}
		else if (select_ == 1)
		{
			// The result is the difference, not the target: value1_ 150 with nitro_ 100 closes
			// with 50, and a value below the current level gives a negative result.
			if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				return Pop(value1_ - car_.nitro_);
		}
		
		if (apdat_.IsPushSoftLabel(3))
			return Pop(0);
		
		return true;
	}
	
	/// <summary>
	/// Animated design session. Each tick rolls a phase, emits flying tokens that land on qlist1_
	/// rows, and counts landings into qlist1_[n][0]. When finished, Enter adds those counts to the
	/// car's specks and to the shown status, then closes.
	/// </summary>
	private bool TYPE_DESIGN_Update()
	{
		bool carDesigner = type_ == 100;
		bool mechaDesigner = type_ == 104;
		
		int level = 1;
		// Holding Enter runs five ticks in one frame as a fast-forward.
		if (canvas_.CheckKeyState(kairo.unity.ui.Canvas.KEY_ENTER))
			level = 5;
		
		for (int i = 0; i < level; i++)
		{
			int bgm = -1;
			if (switch1_)
				bgm = 1;
			else
				bgm = TYPE_GARAGE;
			apdat_.PlayBgm(bgm);
			
			// TYPE_DESIGN_Init sets frame_ to -4. The early return leaves the loop, so the
			// start-up delay always takes four frames, even during fast-forward.
			if (frame_ < 0)
			{
				frame_++;
				return true;
			}

			bool statusPulse = false;
			// list2_[0] is a ticker state and list2_[1] counts its ticks. State 0 turns into 1
			// after 10 ticks. State 2, set when a token is emitted, returns to 1 after list1_[6]/2
			// ticks and raises statusPulse.
			list2_[1]++;
			if (list2_[0] == 0)
			{
				if (list2_[1] >= 10)
				{
					list2_[0] = 1;
					list2_[1] = 0;
				}
			}
			else if (list2_[0] == 2)
			{
				if (list2_[1] >= (list1_[6] / 2))
				{
					list2_[0] = 1;
					list2_[1] = 0;
					statusPulse = true;
				}
			}
			
			if (mechaDesigner)
			{
				int phase = list2_[0];
				int frame = list2_[1];
				
				// list1_[12] is the gauge speed. In the finished state it is scaled by
				// TYPE_PAWN_SHOP/100 each tick. Otherwise it restarts at 5 from 0, then rises by 1
				// up to 6 + max(list1_[0]-1, 0); from phase 4 on, 3 is added after the cap. For
				// example, phase 3 gives a cap of 8.
				if (phase == TYPE_DESIGNER_SELECT)
					list1_[12] = list1_[12] * TYPE_PAWN_SHOP / 100;
				else
				{
					
					if (list1_[12] == 0)
						list1_[12] = 5;
					
					list1_[12] = main.AppData.ClampMax(list1_[12] + 1, 
			                                         6 + main.AppData.ClampMin(list1_[0] - 1, 0) * 1);
					
					if (list1_[0] >= 4)
						list1_[12] += 3;
				}
				
				list1_[10] -= list1_[12];
				
				// list1_[13] counts frames of a running ease of length list1_[16] and returns to 0
				// once it passes that length.
				if (list1_[13] > 0)
				{
					list1_[13]++;
					if (list1_[13] > list1_[16])
					{
						list1_[13] = 0;
					}
				}
				
				{
					int j;
					// Each ary2_ entry keeps 30% of its speed d[2] per tick, moves d[0] by it and
					// is removed after 10 ticks. The loop walks backwards so that removals do not
					// skip entries.
					for (j = ary2_.Size() - 1; j >= 0; j--)
					{
						int[] d = (int[])ary2_.ElementAt(j);
						d[2] = d[2] * 30 / 100;
						d[0] -= d[2];
						d[3]++;
						if (d[3] >= 10)
							ary2_.RemoveElementAt(j);
					}
				}
				
				if (list1_[13] <= 0)
				{
				if (statusPulse)
				{
					// A pulse with no ease running starts a new one from list1_[11]. It moves by 7
					// toward zero, or upward from 0, over 10 - phase frames, which are halved when
					// starting from 0.
					list1_[13] = 1;
					list1_[14] = list1_[11];
					list1_[16] = 10 - list1_[0];
					if (list1_[14] == 0)
						list1_[16] /= 2;
					list1_[15] = 7;
					if (list1_[14] > 0)
						list1_[15] = -list1_[15];
					
					// The ordering key moves the start value 2 toward zero; a start of 0 gives -2.
					int c = list1_[14];
					if (list1_[14] >= 0)
						c -= 2;
					else
						c += 2;
					
					ary2_.Add(new int[]{list1_[10] - 10, c, list1_[12], 0});
					
					// Bubble pass that keeps ary2_ in ascending order of d[1] after the new entry
					// is added.
					for (int j = 0; (j + 1) < ary2_.Size(); j++)
					{
						for (int k = ary2_.Size() - 1; k > j; k--)
						{
							int[] d = (int[])ary2_.ElementAt(k - 1);
							int[] d2 = (int[])ary2_.ElementAt(k);
							
							if (d[1] > d2[1])
							{
								main.Util.ArrayChange(ary2_, k - 1, k);
							}
						}
					}
				}
				}
				
				if (list1_[13] > 0)
					list1_[11] = kairo.unity.graph.Graph.Easing(list1_[14], list1_[15], list1_[16], list1_[13], TYPE_TRAINING);
			}
			
			// Ten frames before the next roll, the text is cleared unless the session has
			// finished.
			if (list1_[3] == 10)
				if (list1_[1] == 0)
					text_ = "";
			
			// A new phase is rolled only when the countdown list1_[3] reaches 0 and the ticker is
			// idle in state 1.
			if (list1_[3] == 0)
			{
				if (list2_[0] == 1)
				{
					// r is the point total that TYPE_DESIGN_Init stored in list1_[2].
					int r = list1_[2];
					
					string s1 = car_.GetData().name_;
					string s2 = car_.GetDrive().name_;
					
					bool pass = false;
					
					// When list1_[17] (the character's skill value) is set, the roll after phase 2
					// is a skill roll. r and the tier are replaced by Graph.Easing values from
					// list1_[17], and the text index is 18 + tier - 1.
					if (list1_[0] == 2 && list1_[17] > 0)
					{
						list1_[0]++;
						r = kairo.unity.graph.Graph.Easing(TYPE_TRAINING, 300, 8, list1_[17] - 1, 0);
						list1_[4] = kairo.unity.graph.Graph.Easing(1, 3, 7, list1_[17] - 1, 0);
						text_ = GetPhaseText(18 + list1_[4] - 1);
					}
					else if (list1_[1] == 1)
					{
						pass = true;
					}
					else
					{
						list1_[0]++;
						int phase = list1_[0];
						if (phase == 1)
						{
							text_ = GetPhaseText(0);
							list1_[4] = 1;
						}
						if (phase == 2)
						{
							// && binds tighter than ||: phase 2 ends the session when (r <= 50 and
							// Random(2) <= 0) or when save_.ints[19] is 1.
							if (r <= 50 && main.Util.Random(2) <= 0 || apdat_.save_.ints[19] == 1)
							{
								if (main.Util.Random(2) == 0)
								{
									text_ = GetPhaseText(1);
									list1_[4] = 1;
								}
								else
								{
									text_ = GetPhaseText(2);
									list1_[4] = 2;
								}
								list1_[1] = 1;
							}
							else
							{
								if (main.Util.Random(2) == 0)
								{
									text_ = GetPhaseText(3);
									list1_[4] = 1;
								}
								else
								{
									text_ = GetPhaseText(4);
									list1_[4] = 2;
								}
							}
						}
						
						// The skill roll used up one increment of list1_[0], so later phases are
						// shifted back by one. With skill the sequence is 1, 2, skill, 3, 4, 5;
						// without skill it is 1 to 5.
						if (list1_[17] > 0)
							phase--;
						if (phase >= 3)
						{
							if (phase == 3)
							{
								// (r <= 100 and Random(3) <= 1), or Random(9) == 0 alone, ends the
								// session at phase 3.
								if (r <= 100 && main.Util.Random(3) <= 1 || main.Util.Random(9) == 0)
								{
									if (main.Util.Random(2) == 0)
									{
										text_ = GetPhaseText(5);
										list1_[1] = 1;
										list1_[4] = 1;
									}
									else
									{
										text_ = GetPhaseText(6);
										list1_[1] = 1;
										list1_[4] = 2;
									}
								}
								else
								{
									if (main.Util.Random(2) == 0)
									{
										text_ = GetPhaseText(7);
										list1_[4] = 2;
									}
									else
									{
										text_ = GetPhaseText(8);
										list1_[4] = 3;
									}
								}
							}
							else if (phase == 4)
							{
								if (r <= TYPE_RIVALRACE_RESULT || main.Util.Random(12) == 0)
								{
									text_ = GetPhaseText(9);
									list1_[1] = 1;
									list1_[4] = 2;
								}
								else
								{
									if (main.Util.Random(2) == 0)
									{
										text_ = GetPhaseText(9);
										list1_[4] = 2;
									}
									else
									{
										text_ = GetPhaseText(10);
										list1_[4] = 3;
									}
								}
							}
							else if (phase == 5)
							{
								// Phase 5 always ends the session.
								if (main.Util.Random(2) == 0)
								{
									text_ = GetPhaseText(11);
									list1_[4] = 2;
									list1_[1] = 1;
								}
								else
								{
									text_ = GetPhaseText(12);
									list1_[4] = 3;
									list1_[1] = 1;
								}
							}
						}
						
					}
					
					// Turns the tier in list1_[4] into an emission plan: list1_[6] is the interval
					// in frames and list1_[5] the token count. Tier 3 with a high r scales the
					// count. For example, r = 200 gives 18 + Random(6), and r = 830 gives 47 +
					// Random(6).
					if (!pass)
					{
						if (list1_[4] == 1)
						{
							if (r <= 50 || main.Util.Random(3) <= 1)
							{
								list1_[6] = 6;
								list1_[5] = 3 + main.Util.Random(2);
							}
							else
							{
								list1_[6] = 5;
								list1_[5] = 4 + main.Util.Random(2);
							}
						}
						if (list1_[4] == 2)
						{
							if (r <= 100 || main.Util.Random(3) <= 1)
							{
								list1_[6] = 4;
								list1_[5] = 5 + main.Util.Random(3);
							}
							else if (r > TYPE_RIVALRACE_RESULT)
							{
								list1_[6] = 4;
								list1_[5] = 6 + main.Util.Random(4);
							}
							else
							{
								list1_[6] = 3;
								list1_[5] = 8 + main.Util.Random(8);
							}
						}
						if (list1_[4] == 3)
						{
							if (r < TYPE_RIVALRACE_RESULT)
							{
								list1_[6] = 3;
								list1_[5] = 9 + main.Util.Random(6);
							}
							else
							{
								list1_[6] = 3;
								if (r < 230)
									list1_[5] = 10 + main.Util.Random(6) + r / 25;
								else
									list1_[5] = 22 + main.Util.Random(6) + (r - 230) * 25 / 600;
							}
						}
						
						// The countdown to the next roll covers the whole emission plus a margin.
						// For example, 5 tokens at interval 4 in phase 2 give 20 + 20 + 10 = 50
						// ticks.
						list1_[3] = list1_[5] * list1_[6] + 20 + list1_[0] * 5;
					}
				}
			}
			else if (list1_[3] > 0)
				list1_[3]--;
			
			if (list1_[5] > 0)
			{
				// list1_[7] counts down between emissions and is reloaded only while tokens
				// remain.
				if (list1_[7] == 0)
				{
					int n = 0;
					// n picks the qlist1_ row the token will land on, from the form type; n stays
					// 0 when no branch matches r.
					int r = main.Util.Random(7);
					if (type_ == 100)
					{
						if (r <= 2)
							n = 1;
						else if (r <= 5)
							n = 2;
						else if (r <= 6)
							n = 3;
					}
					else if (type_ == 102)
					{
						if (r <= 4)
							n = 3;
						else if (r <= 6)
							n = 1;
					}
					else if (type_ == 104)
					{
						if (r <= 4)
							n = 2;
						else if (r <= 6)
							n = 3;
					}
					
					list1_[5]--;
					if (list1_[5] > 0)
						list1_[7] = list1_[6];
					
					int[] d = new int[]{n, 0, 0, 1};
					ary1_.AddElement(d);
					
					// The first token moves the ticker from state 1 to 2, which later raises the
					// status pulse.
					if (list2_[0] == 1)
					{
						list2_[0] = 2;
						list2_[1] = 0;
					}
				}
				else
				{
					list1_[7]--;
				}
			}
			
			// Token d is {row, height, frame, state}. It rises 3 per tick until its height drops
			// below -55, which takes 19 ticks and ends at -57, then falls 3 per tick until its
			// height is above 0, 20 more ticks. It is then removed and credited.
			for (int j = ary1_.Size() - 1; j >= 0; j--)
			{
				int[] d = (int[])ary1_.ElementAt(j);
				if (d[3] == 1)
				{
					d[2]++;
					d[1] -= 3;
				}
				else
				{
					d[2]--;
					d[1] += 3;
				}
				
				if (d[3] == 1)
				{
					if (d[1] < -55)
					{
						d[3] = 2;
					}
				}
				
				if (d[3] == 2)
				{
					if (d[1] > 0)
					{
						ary1_.RemoveElementAt(j);
						int n = d[0];
						// If the row's previous landing has not yet reached its increment at frame
						// 4, that increment is credited now, before the animation restarts. This
						// keeps one count per landing.
						if (qlist1_[n][1] >= 1 && qlist1_[n][1] <= 3)
							qlist1_[n][0]++;
						qlist1_[n][1] = 1;
					}
				}
			}
			
			if (list1_[1] == 1)
			{
				// The session only closes once no token is in flight and no row is still
				// animating.
				bool effectFinish = true;
				if (ary1_.Size() > 0)
					effectFinish = false;
				for (int j = 0; j < qlist1_.Length; j++)
				{
					if (qlist1_[j][1] > 0)
						effectFinish = false;
				}
				
				if (effectFinish && !switch1_)
				{
					switch1_ = true;
					if (list1_[0] <= 3)
					{
						if (main.Util.Random(2) == 0)
							text_ = GetPhaseText(13);
						else
							text_ = GetPhaseText(14);
					}
					else if (list1_[0] == 4)
					{
						if (main.Util.Random(2) == 0)
							text_ = GetPhaseText(15);
						else
							text_ = GetPhaseText(16);
					}
					else if (list1_[0] >= 5)
					{
						text_ = GetPhaseText(17);
					}
					// Setting the ticker to TYPE_DESIGNER_SELECT is what the mecha gauge tests to
					// start slowing down.
					list2_[0] = TYPE_DESIGNER_SELECT;
					list2_[1] = 0;
					list2_[2] = 0;
				}
			}
			
			for (int j = 0; j < qlist1_.Length; j++)
			{
				if (qlist1_[j][1] == 0)
					continue;
				
				// A row's animation adds its count at frame 4 and stops once it runs past the
				// length of DESIGN_PARAM_ANIM.
				qlist1_[j][1]++;
				if (qlist1_[j][1] == 4)
				{
					qlist1_[j][0]++;
				}
				if (qlist1_[j][1] > DESIGN_PARAM_ANIM.Length)
					qlist1_[j][1] = 0;
			}
			
			
			if (switch1_)
			{
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				{
					for (int j = 0; j < qlist1_.Length; j++)
						car_.speck_[j] += qlist1_[j][0];
					
					for (int j = 0; j < apdat_.groups_.Length; j++)
					{
						if (apdat_.groups_[j].car_ != car_)
							continue;
						
						// Status columns 0 to 2 take qlist1_ rows 1 to 3, the rows that tokens
						// target; this is done for every group driving this car.
						apdat_.frmGame_.showCarStatus_[j][0] += qlist1_[1][0];
						apdat_.frmGame_.showCarStatus_[j][1] += qlist1_[2][0];
						apdat_.frmGame_.showCarStatus_[j][2] += qlist1_[3][0];
					}
					
					return Pop();
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Staff picker. Left and right cycle through list1_ with wrap-around, Enter opens the matching
	/// design session with the highlighted character, and EXT2 shows that character's skills.
	/// </summary>
	private bool TYPE_DESIGNER_SELECT_Update()
	{
		if (dialog_ != null)
		{
			// When the design child comes back, the car it started or updated is taken over before
			// closing with 0.
			car_ = dialog_.car_;
			return Pop(0);
		}
		
		if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_LEFT))
		{
			// Wraps around. With 3 entries, left from page 0 gives (0 - 1 + 3) % 3 = 2.
			page_ = (page_ - 1 + list1_.Length) % list1_.Length;
		}
		else if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_RIGHT))
		{
			page_ = (page_ + 1 + list1_.Length) % list1_.Length;
		}
		
		if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
		{
			// Each picker type opens one design type: TYPE_DESIGNER_SELECT opens 100, 101 opens
			// 102 and 103 opens 104.
			if (type_ == TYPE_DESIGNER_SELECT)
				dialog_ = new SubForm(100);
			else if (type_ == 101)
				dialog_ = new SubForm(102);
			else if (type_ == 103)
				dialog_ = new SubForm(104);
			
			dialog_.car_ = car_;
			dialog_.carData_ = carData_;
			dialog_.kit_ = kit_;
			dialog_.drive_ = drive_;
			dialog_.data_ = data_;
			dialog_.chara_ = apdat_.characters_[list1_[page_]];
			dialog_.group_ = group_;
			
			return Push(dialog_);
		}

		if (apdat_.IsPushSoftLabel(3))
			return Pop();
		if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_EXT2))
		{
			SubForm f = new SubForm(TYPE_SKILL_INFO);
			f.chara_ = apdat_.characters_[list1_[page_]];
			return Push(f);
		}
		
		return true;
	}

	//･ガレージ一覧の更新
	private bool TYPE_GARAGE_LIST_Update()
	{
		frame_++;

		int rect, count;
		System.Collections.Generic.List<game.DataPack> list = null;
		
		rect = 3;
		if (page_ == 0 || page_ == 1)
			rect = 3;
		else
			rect = 6;
		
		if (page_ > 0)
		{
			list = dataTable_[page_-1].List;
		}
	
		//- フォーム処理
		if (dialog_ != null)
		{
			if (dialog_.type_ == TYPE_PARTS_INFO)
			{

				// A child that set a result closes this list too and passes the result up.
				if (dialog_.result_ != -1)
					return Pop(dialog_.result_);
				
				game.Parts axle = null;
				if (dialog_.ary1_.Size() > 0)
				if (0 <= dialog_.page_ && dialog_.page_ < dialog_.ary1_.Size())
					axle = (game.Parts)dialog_.ary1_.ElementAt(dialog_.page_);

				// Collects every part still owned, either fitted to a garage car or in store
				// stock, so that entries for parts that are gone can be pruned.
				System.Collections.Generic.List<game.Parts> allAxle = new System.Collections.Generic.List<game.Parts>();
				
				foreach (game.Car c in apdat_.garage_)
				{
					foreach (game.Parts ax in c.parts_)
					{
						if (ax != null)
						{
							allAxle.Add(ax);
						}
					}
				}
				
				foreach (game.DataPack d in store_.stock_)
				{
					if (d != null)
					if (d.type_ == 1)
					{
						allAxle.Add(d.Get<game.Parts>());
					}
				}
				
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!allAxle.Contains(list[i].Get<game.Parts>()))
					{
						list.RemoveAt(i);
					}
				}


				// Puts the selection back on the part the child was last showing, or on row 0 if
				// that part is gone.
				int page = 0;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].Get<game.Parts>() == axle)
					{
						page = i;
						break;
					}
				}
				
				select_ = main.AppData.ClampMin(page, 0);
				ScrollUpdate(list.Count, rect);
			}
			else if (dialog_.type_ == TYPE_GARAGE)
			{

				if (dialog_.result_ != -1)
					return Pop(dialog_.result_);
				
				// Cars may have been added or removed, so the slot indices are rebuilt with the
				// trailing -1 add slot.
				java.util.Vector v = new java.util.Vector();
				for (int i = 0; i < apdat_.garage_.Count; i++)
				{
					v.Add(new java.lang.JInteger(i));
				}
				v.Add(new java.lang.JInteger(-1));

				list1_ = (int[])apdat_.IntegerVectorToIntAry(v);
				select_ = main.AppData.ClampMin(dialog_.page_, 0);
				ScrollUpdate(list1_.Length, rect);
			}
			else if (dialog_.type_ == 30)
			{
				if (dialog_.result_ != -1)
					return Pop(dialog_.result_);
			}
			
			dialog_ = null;
		}
		
		if (swipeBox_ != null)
		{
			
			// A tab chosen in the swipe box resets scroll and selection and clears the view
			// markers.
			if (swipeBox_.GetDecide() != -1)
			{
				page_ = swipeBox_.GetDecide();
				scrollValue_ = 0;
				select_ = 0;
				swipeBox_.CancelDecide();
				surface.GameView.ClearMarker();
			}
		}
		
		// rect is worked out again because the tab may have changed above.
		rect = 3;
		if (page_ == 0)
			rect = 3;
		else if (page_ == 1)
			rect = 3;
		else
			rect = 6;
		if (page_ > 0)
		{
			list = dataTable_[page_-1].List;
		}
		
		count = list1_.Length;
		if (page_ == 0)
		{
			count = list1_.Length;
			ScrollControl(count, rect);
		}
		else
		{
			count = list.Count;
			ScrollControl(count, rect);
		}
		
		if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
		{
			if (count > 0)
			{
				if (page_ == 0)
				{
					// The -1 slot opens new-car form 30, but only when the garage has a free slot.
					if (list1_[select_] == -1)
					{
						if (apdat_.GetCarMax() <= apdat_.GetCarTotal())
						{
							return Push(LT("車庫に空きがありません"));
						}
						return Push(dialog_ = new SubForm(30));
					}
					else
					{
						dialog_ = new SubForm(TYPE_GARAGE);
						dialog_.page_ = select_;
						return Push(dialog_);
					}
					
				}
				else if (page_ == 1)
				{
					// Building from a kit checks money first and garage space second; form 30 gets
					// the kit together with arg1_ 1.
					long cost = apdat_.GetDevelopCarCost(list[select_], -1);
					if (!apdat_.CheckMoney(cost))
					{
						return Push(LT("お金が足りません"));
					}
					if (apdat_.GetCarMax() <= apdat_.GetCarTotal())
					{
						return Push(LT("車庫に空きがありません"));
					}
					game.CarKit kit = list[select_].Get<game.CarKit>();
					dialog_ = new SubForm(30);
					dialog_.kit_ = kit;
					dialog_.arg1_ = 1;
					return Push(dialog_);
				}
				else
				{
					// The parts child gets every part on the page so it can page through them; the
					// returning branch above reads its ary1_ and page_.
					java.util.Vector v = new java.util.Vector();
					foreach (game.DataPack i in list)
					{
						v.Add(i.Get<game.Parts>());
					}
					dialog_ = new SubForm(TYPE_PARTS_INFO);
					dialog_.ary1_ = v;
					dialog_.parts_ = list[select_].Get<game.Parts>();
					return Push(dialog_);
				}
			}
		}
		else
		{
			if (apdat_.IsPushSoftLabel(3))
			{
				result_ = -99;
				return Pop();
			}
			// Moves the selected car one slot up. list1_ holds positions, so only the order in
			// garage_ changes. For example, the car at 2 moves to 1 and the selection follows it.
			// The first car (0) and the -1 slot are skipped.
			if (apdat_.IsPushSoftLabel(TYPE_TRAINING))
			{
				if (list1_[select_] > 0)
				{
					int n1 = list1_[select_];
					game.Car a = apdat_.garage_[n1];
					apdat_.garage_.RemoveAt(n1);
					apdat_.garage_.Insert(n1 - 1, a);
					
					select_--;
					ScrollUpdate(count, rect);
					
					apdat_.PlaySe(TYPE_EVOLUTION_GROUP);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Lottery screen driven by mode_. Mode 0 is a 15-frame intro; modes 1 and 2 are browsing and
	/// picking; 3 and 4 lead up to the cut; 5 animates the prize boxes; 6 waits for Enter; 7 clears
	/// and goes back to 2. The mode equal to TYPE_DESIGNER_SELECT closes after 15 frames.
	/// </summary>
	private bool TYPE_LOTTERY_Update()
	{
		data.LotData d = lot_;
		if (mode_ == 0)
		{
			frame_++;
			
			formMan_.DrawAllForms();
			if (frame_ == 14)
			{
			}
			if (frame_ >= 15)
			{
				if (dialog_ != null)
				{
					formMan_.Pop(dialog_);
				}
				dialog_ = null;
				
				frame_ = 0;
				mode_ = 1;
				
				// When opened with a ticket item, the lottery matching that ticket is chosen
				// straight away.
				if (itemData_ != null)
				{
					foreach (data.LotData d2 in apdat_.lotData_)
					{
						if (d2 != null)
						if (d2.ticket_ == itemData_.id_)
						{
							DecideLotteryCategory(d2.category_);
							lotteryDecide(d2);
							break;
						}
					}
				}
			
				return false;
			}
		}
		//結果待ち
		else if (mode_ == TYPE_DESIGNER_SELECT)
		{
			frame_++;
			if (frame_ >= 15)
			{
				return Pop();
			}
		}
		else
		{

			bool e = false;
			// Waits here while the data thread started by TYPE_LOTTERY_Init is still running.
			if (thState_ != 0)
				return true;
			
			if (mode_ == 1 || mode_ == 2)
			if (lotMan_.limitedLottery_ != null)
			{
				int n = 0;
				
				if (lotMan_.limitedLotteries_.Count > 1)
				{
					n = lotMan_.limitedLotteries_.IndexOf(lotMan_.limitedLottery_);
					int oldIndex = n;
					
					// Two raw key codes cycle backwards and forwards through the limited lotteries
					// with wrap-around.
					if (canvas_.CheckKeyRepeat(67108864))
						n = (n - 1 + lotMan_.limitedLotteries_.Count) % lotMan_.limitedLotteries_.Count;
					else if (canvas_.CheckKeyRepeat(134217728))
						n = (n + 1 + lotMan_.limitedLotteries_.Count) % lotMan_.limitedLotteries_.Count;
					
					if (oldIndex != n)
					{
						lotMan_.limitedLottery_ = lotMan_.limitedLotteries_[n];
					}
				}
				
			}
			
			if (mode_ == 1)
			{
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				{
				}
				else if (apdat_.IsPushSoftLabel(3))
					return Pop();
			}
			else if (mode_ == 2)
			{
				frame_++;
				
				//くじ選択中
				if (swipeBox_.GetDecide() != -1)
				{
					d = lotMan_.lotteries_[swipeBox_.GetDecide()];
					swipeBox_.CancelDecide();

					// Lotteries with ratios_[0] at 100 or above are refused when the stored kits
					// plus num_ would exceed 500, for example 495 + 10.
					if (d.ratios_[0] >= 100 && game.Store.GetInstance().kits_.Count + d.num_ > 500)
					{
						return Push(LT("キットはこれ以上保管出来ません"));
					}
					else
					if (d.free_ || d.GetFreeTicketsNum() > 0)
					{
						lotteryDecide(d);
					}
					else
					{
						if (d.coin_ > apdat_.GetMedal())
						{
							return Push(LT("GPメダルが足りません"), 2, d.coin_);
						}
						else
						{
							lotteryDecide(d);
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
					return Pop();
			}
			//くじ選択後
			else if (mode_ == 3)
			{
				frame_++;
				if (frame_ >= 8)
				{
					mode_ = 4;
					frame_ = 0;
				}
				else
				{
					if (apdat_.IsPushSoftLabel(3))
					{
						mode_ = 2;
						frame_ = 0;
					}
				}
			}
			//くじ決定して切るまで
			else if (mode_ == 4)
			{
				frame_++;
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				{
					apdat_.PlaySe(TYPE_RACE_MACHINE);
					lotteryRun();
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					mode_ = 2;
					frame_ = 0;
				}
				else
				{
					// While waiting for Enter, each scissors slot is refilled with a random rope
					// index not found anywhere in scissors_. A duplicate redoes the slot, so there
					// must be at least as many ropes as slots for this loop to end.
					for (int j = 0; j < lotMan_.scissors_.Length; j++)
					{
						int c = main.Util.Random(lotMan_.lotRopes_.Count);
						if (main.Util.Search(lotMan_.scissors_, c, 0, -1) != -1)
							j--;
						else
						{
							lotMan_.scissors_[j] = c;
						}
					}
				}
			}
			//くじ選んで切った後
			else if (mode_ == 5)
			{
				// Holding Enter runs five animation steps per frame.
				int level = 1;
				if (canvas_.CheckKeyState(kairo.unity.ui.Canvas.KEY_ENTER))
					level = 5;
				
				for (int l = 0; l < level; l++)
				{
					frame_++;
					lotMan_.scissorFrame_++;
					// Boxes arrive in batches: when the current batch is empty, the next one is
					// taken from boxBuffer_.
					if (lotMan_.boxes_.Size() == 0)
					{
						if (lotMan_.boxBuffer_.Size() > 0)
						{
							lotMan_.boxes_ = (java.util.Vector)lotMan_.boxBuffer_.FirstElement();
							lotMan_.boxBuffer_.RemoveElementAt(0);
						}
					}
					bool completeFeelAll = true;
					for (int j = 0; j < lotMan_.boxes_.Size(); j++)
					{
						game.ui.LotObject lo = (game.ui.LotObject)lotMan_.boxes_.ElementAt(j);
						game.DataPack dp = lo.data_;
						lo.frame_++;
						
						if (lo.mode_ == 0)
						{
							if (lo.frame_ >= 2)
							{
								lo.mode_ = 1;
								lo.frame_ = 0;
								// The drop height adds a 5-unit stagger counted from the last box,
								// plus 17 for batches of 5 or more and 52 for 10 or more. For
								// example, with a game height of 240 and 3 boxes, box 0 starts at
								// 210.
								lo.h_ = 200 + (view_.GetGameHeight() - 240) + 
									(lotMan_.boxes_.Size() - j - 1) * 5;
								if (lotMan_.boxes_.Size() >= 10)
									lo.h_ += 52;
								else if (lotMan_.boxes_.Size() >= 5)
									lo.h_ += 17;
								lo.vh_ = 0;
								lo.seb_ = lot_.ratios_[0] > 0 ? 16 : 14;
							}
						}
						else if (lo.mode_ == 1)
						{
							if (!lo.droped_)
							{
								// Each frame the speed drops by 1 and is added to the height. On
								// reaching the ground the speed is reversed and reduced to a
								// sixth; the box stops once it is 1 or less.
								lo.vh_ = lo.vh_ - 1;
								lo.h_ += lo.vh_;
								
								if (lo.h_ <= 0)
								{
									float t = (lo.h_ / lo.vh_);
									lo.vh_ = -lo.vh_ / 6;
									lo.h_ = (int)(lo.vh_ * t);
									if (java.lang.JMath.Abs(lo.vh_) <= 1)
									{
										lo.vh_ = 0;
										// The first box to settle opens box 0, which starts the
										// opening chain.
										if (j == 0)
										{
											game.ui.LotObject lo2 = (game.ui.LotObject)lotMan_.boxes_.ElementAt(0);
											lo2.Open();
										}
										lo.droped_ = true;
									}
									else
									{
										int w = 13;
										for (int m = -w; m <= w; m += 26)
										{
											// k comes out as 300 for both puffs, with m giving the
											// sign, so the dust moves left and right from x - 13
											// and x + 13.
											int k = java.lang.JMath.Abs(m) * 300 / java.lang.JMath.Abs(w);
											if (m < 0)
												k *= -1;
											lotMan_.effects_.AddElement(
												new int[]{0, 0, (int)lo.x_ + m, (int)lo.y_, 0, k, 0, 0});
										}
										apdat_.PlaySe(50);
									}
								}
							}
						}
						else if (lo.mode_ == 2)
						{
							int dt = 50;
							if (lo.frame_ == 20)
								apdat_.PlaySe(7);
							if (lo.frame_ == 35)
							{
								// Each box opens the next one partway through its own opening, 35
								// frames in mode 2 and 100 frames in mode 5.
								if (j + 1 < lotMan_.boxes_.Size())
								{
									game.ui.LotObject lo2 = (game.ui.LotObject)lotMan_.boxes_.ElementAt(j + 1);
									lo2.Open();
								}
							}
							if (lo.frame_ >= dt)
							{
								lo.mode_ = 3;
								lo.frame_ = 0;
							}
						}
						else if (lo.mode_ == 5)
						{
							int dt = 100;
							if (lo.frame_ == 100)
							{
								if (j + 1 < lotMan_.boxes_.Size())
								{
									game.ui.LotObject lo2 = (game.ui.LotObject)lotMan_.boxes_.ElementAt(j + 1);
									lo2.Open();
								}
							}
							if (lo.frame_ >= dt)
							{
								lo.mode_ = 3;
								lo.frame_ = 0;
							}
						}
						else if (lo.mode_ == 3)
						{
						}
						
						if (lo.mode_ != 3)
							completeFeelAll = false;
					}
					
					for (int j = 0; j < lotMan_.lotRopes_.Count; j++)
					{
						if (lotMan_.lotRopes_[j].frame_ > 0)
						{
							lotMan_.lotRopes_[j].frame_++;
						}
					}
					
					// Once every box is in mode 3, the screen moves to mode 6 and the fast-forward
					// loop ends early.
					if (completeFeelAll)
					{
						mode_ = 6;
						frame_ = 0;
						break;
					}
				}
			}
			else if (mode_ == 6)										//くじ当たった後の待機
			{
				frame_++;
				if (frame_ == 1)
					apdat_.PlayJingle(TYPE_EMPROY_GROUP, 20);
				if (switch1_ && canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
					e = true;
			}
			else if (mode_ == 7)									//くじ当たった後の待機２
			{
				frame_++;
				int wait = 15;
				if (frame_ >= wait)
				{
					mode_ = 2;
					// Goes back to picking with frame_ at 10 and an empty box list.
					frame_ = 10;
					swipeBox2_ = null;
					lotMan_.boxes_.RemoveAllElements();
				}
			}
			
			if (lotMan_.effects_ != null)
			for (int j = lotMan_.effects_.Size() - 1; j >= 0; j--)
			{
				int[] d2 = (int[])lotMan_.effects_.ElementAt(j);
				if (d2[0] == 0)
				{
					// Type 0 effects move by one hundredth of their speed per frame and lose 1% of
					// that speed each frame. For example, k = 300 moves 3, then 2. Every effect
					// type is removed after 10 frames.
					d2[2] += d2[5] / 100;
					d2[3] += d2[6] / 100;
					d2[4] += d2[7] / 100;
					d2[5] = d2[5] * 99 / 100;
					d2[6] = d2[6] * 99 / 100;
					d2[7] = d2[7];
					if ((++d2[1]) >= 10)
						lotMan_.effects_.RemoveElementAt(j);
				}
				else if (d2[0] == 1)
				{
					if ((++d2[1]) >= 10)
						lotMan_.effects_.RemoveElementAt(j);
				}
				else if (d2[0] == 2)
				{
					if ((++d2[1]) >= 10)
						lotMan_.effects_.RemoveElementAt(j);
				}
			}
			
			if (e)
			{
				// More batches waiting send the screen back to mode 5; otherwise it saves and
				// enters mode 7.
				if (lotMan_.boxBuffer_.Size() == 0)		//もう出すものがないので受け取り完了
				{
					apdat_.AutoSave();
					mode_ = 7;
					frame_ = 0;
				}
				else
				{
					lotMan_.boxes_.RemoveAllElements();
					mode_ = 5;
					frame_ = 0;
				}
			}
		}
		
		return true;
	}

}

}
