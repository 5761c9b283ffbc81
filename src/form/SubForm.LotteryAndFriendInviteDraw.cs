namespace form
{
	using data;
	using game;
	using game.ui;
	using java.lang;
	using java.util;
	using kairo.unity.graph;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using main;
	using surface;
	
	public partial class SubForm : MyFormBase, JRunnable
	{
		private void TYPE_LOTTERY_Draw(Graphics g)
		{
			if (this.mode_ == 0 && this.frame_ < 10)
			{
				if (this.dialog_ != null)
				{
					this.dialog_.forceDraw_ = true;
					this.dialog_.Draw(g);
					this.dialog_.forceDraw_ = false;
				}
				g.SetColor(0, 0, 0, Graph.Easing(0, 255, 10, this.frame_, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				return;
			}
			if (this.mode_ == SubForm.TYPE_DESIGNER_SELECT && this.frame_ >= 10)
			{
				g.SetColor(0, 0, 0, Graph.Easing(255, 0, 5, this.frame_ - 10, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				return;
			}
			bool active = this.Active();
			if (this.mode_ == 0)
			{
				this.view_.SetTouchRegistEnable(false);
				active = false;
			}
			Seb seb = this.apdat_.resLottery_.seb[0];
			int clipX = 0;
			int clipY = 0;
			int clipWidth = this.view_.GetGameWidth();
			int clipHeight = this.view_.GetGameHeight() - clipY;
			int groundY = this.view_.GetGameHeight() - seb.GetBoundingRect(1)[3];
			g.PushClip((float)clipX, (float)clipY, (float)clipWidth, (float)clipHeight);
			int backgroundY = groundY;
			this.apdat_.resLottery_.DrawSeb(g, 0f, (float)backgroundY, 0, 1);
			int[] sprite = seb.GetSprite(0, 0);
			int sourceHeight = AppData.ClampMax(backgroundY + 3, sprite[5]);
			g.DrawScaledImage(this.apdat_.resLottery_.img[sprite[1]], 0f, 0f, (float)this.view_.GetGameWidth(), (float)(backgroundY + 3), sprite[2], sprite[3] + (sprite[5] - sourceHeight), sprite[4], sourceHeight);
			int ropesWidth = (int)this.lotMan_.lotRopes_[this.lotMan_.lotRopes_.Count - 1].x_ + 1;
			int ropeLeft = clipX + clipWidth / 2 - ropesWidth / 2;
			int ropeY = groundY + 6;
			for (int i = 0; i < this.lotMan_.lotRopes_.Count; i++)
			{
				LotObject rope = this.lotMan_.lotRopes_[i];
				int ropeX = ropeLeft + (int)rope.x_;
				this.apdat_.resLottery_.DrawSeb(g, (float)ropeX, (float)ropeY, 15);
			}
			ropeY -= 3;
			if (this.mode_ >= 3)
			{
				for (int j = 0; j < this.lotMan_.lotRopes_.Count; j++)
				{
					LotObject rope = this.lotMan_.lotRopes_[j];
					int ropeX = ropeLeft + (int)rope.x_;
					if (this.mode_ == 3)
					{
						int fadeAlpha = Graph.Easing(0, 255, 5, this.frame_, 0);
						g.SetRenderMode(1, fadeAlpha, 255 - fadeAlpha);
					}
					int pullFrame = rope.frame_ - 5;
					bool premium = rope.premium_ == 1;
					int ropeSeb = 13;
					int ropeFrame = rope.premium_ * 3;
					this.apdat_.resLottery_.DrawSeb(g, (float)ropeX, (float)ropeY, ropeSeb, ropeFrame + ((pullFrame <= 0) ? 0 : 1));
					if (premium)
					{
						g.PushRenderMode(1, SubForm.TYPE_MATCHRACE_RESULT, 255);
						this.apdat_.resLottery_.DrawSeb(g, (float)ropeX, (float)ropeY, ropeSeb, ropeFrame + ((pullFrame <= 0) ? 0 : 1));
						g.PopRenderMode();
					}
					int ropeTop = ropeY - 16;
					int ropeHeight = ropeTop;
					if (pullFrame > 0)
					{
						ropeTop = Graph.Easing(ropeTop, ropeTop - ropeHeight - 5, 3, pullFrame, -80);
					}
					sprite = this.apdat_.resLottery_.seb[ropeSeb].GetSprite(ropeFrame + 2, 0);
					int ropeDrawY = ropeTop - ropeHeight;
					int ropeSourceHeight = AppData.ClampMax(ropeHeight, sprite[5]);
					g.DrawScaledImage(this.apdat_.resLottery_.img[sprite[1]], (float)(ropeX + sprite[6]), (float)ropeDrawY, (float)sprite[4], (float)ropeHeight, sprite[2], sprite[3], sprite[4], ropeSourceHeight);
					if (premium)
					{
						g.PushRenderMode(1, SubForm.TYPE_MATCHRACE_RESULT, 255);
						g.DrawScaledImage(this.apdat_.resLottery_.img[sprite[1]], (float)(ropeX + sprite[6]), (float)ropeDrawY, (float)sprite[4], (float)ropeHeight, sprite[2], sprite[3], sprite[4], ropeSourceHeight);
						g.PopRenderMode();
					}
					int shineHeight = ropeHeight;
					if (pullFrame <= 0)
					{
						shineHeight += 16;
					}
					if (rope.shine_)
					{
						this.AddShineRopeEffect(ropeX, ropeDrawY, shineHeight);
					}
					if (this.mode_ == 3)
					{
						g.SetRenderMode();
					}
					if (this.mode_ >= 3 && Util.Search(this.lotMan_.scissors_, j, 0, -1) != -1)
					{
						int scissorX = ropeX + 1;
						int scissorY = ropeY - 19;
						float scissorScale = 0.67f;
						int scissorOpen = 1;
						if (this.lotMan_.scissorFrame_ >= 5)
						{
							scissorOpen = 0;
						}
						int scissorAlpha = 255;
						if (this.mode_ > 5)
						{
							scissorAlpha = 0;
						}
						else if (this.mode_ == 5)
						{
							scissorAlpha = Graph.Easing(255, 0, 5, this.lotMan_.scissorFrame_ - 20, 0);
						}
						if (scissorAlpha > 0)
						{
							if (scissorAlpha != 255)
							{
								g.SetRenderMode(1, scissorAlpha, 255 - scissorAlpha);
							}
							if (this.mode_ == 3)
							{
								scissorScale = Graph.Easing(2f, scissorScale, 8f, (float)this.frame_, 80f);
							}
							g.PushMatrix(Matrix.Scale(scissorScale, scissorScale, 0f, 0f));
							if (this.mode_ == 3)
							{
								scissorX = Graph.Easing(SubForm.TYPE_PARTS_INFO, scissorX, 8, this.frame_, SubForm.TYPE_COMPOSE_EXECUTE);
								scissorY = Graph.Easing(this.view_.GetGameHeight() + 5, scissorY, 8, this.frame_, SubForm.TYPE_COMPOSE_EXECUTE);
								g.PushBlendMode(1, 255, 255, 255, Graph.Easing(255, 0, 8, this.frame_, SubForm.TYPE_COMPOSE_EXECUTE));
							}
							this.apdat_.resLottery_.DrawSeb(g, (float)scissorX, (float)scissorY, 9, 2 + scissorOpen);
							g.PopMatrix();
							if (this.mode_ == 3)
							{
								g.PopBlendMode();
							}
							if (scissorAlpha != 255)
							{
								g.SetRenderMode();
							}
						}
					}
				}
			}
			this.apdat_.DrawResident(g, 12f, (float)(ropeY + 5), 2, this.loopCounter_ % this.apdat_.resResident_.seb[2].GetMaxFrame(), this.apdat_.characters_[9]);
			sprite = seb.GetSprite(2, 0);
			sourceHeight = AppData.ClampMax(this.view_.GetGameHeight(), sprite[5]);
			g.DrawScaledImage(this.apdat_.resLottery_.img[sprite[1]], 0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight(), sprite[2], sprite[3], sprite[4], sourceHeight);
			int boxBaseY = groundY + SubForm.TYPE_TRAINING;
			if (this.lotMan_.effects_ != null)
			{
				for (int k = 0; k < this.lotMan_.effects_.Size(); k++)
				{
					int[] effect = (int[])this.lotMan_.effects_.ElementAt(k);
					if (effect[0] == 1)
					{
						int effectFrame = effect[1];
						int effectX = effect[2];
						int effectY = effect[3] - effect[4];
						float effectScale = Util.Easing2(0f, 1f, 8f, (float)effectFrame, 40f);
						int effectAlpha = Util.Easing2(0, 255, 8, effectFrame, SubForm.TYPE_TRAINING);
						g.PushMatrix(Matrix.Scale(effectScale, effectScale, 0f, 0f));
						g.SetRenderMode(1, effectAlpha, 255);
						this.apdat_.resLottery_.DrawSeb(g, (float)effectX, (float)effectY, 6, 0);
						g.SetRenderMode();
						g.PopMatrix();
					}
				}
			}
			if (this.lotMan_.boxes_ != null)
			{
				int flashX = 0;
				int flashY = 0;
				int flashFrame = -1;
				for (int l = 0; l < this.lotMan_.boxes_.Size(); l++)
				{
					LotObject box = (LotObject)this.lotMan_.boxes_.ElementAt(l);
					if (box.mode_ != 0)
					{
						float boxX = box.x_;
						float boxHeight = box.h_;
						int shadowAlpha = Graph.Easing(200, 0, SubForm.TYPE_RIVALRACE_RESULT, (int)boxHeight, 0);
						float boxY = boxBaseY + 20 + box.y_;
						g.SetRenderMode(1, shadowAlpha, 255 - shadowAlpha);
						this.apdat_.resLottery_.DrawSeb(g, boxX, boxY, 11);
						g.SetRenderMode();
						int lidOffset = 0;
						int lidLift = 50;
						if (box.mode_ == 2 && box.frame_ > 10)
						{
							lidOffset = Graph.Easing(0, lidLift, 8, box.frame_ - 10, SubForm.TYPE_COMPOSE_EXECUTE);
						}
						else if (box.mode_ == 5)
						{
							lidOffset = Graph.Easing(0, lidLift, 25, box.frame_ - 20, 0);
						}
						else if (box.mode_ >= 3)
						{
							lidOffset = int.MaxValue;
						}
						int boxFrame = box.premium_ * 2;
						if (box.data_.type_ == 9)
						{
							bool limited = false;
							for (int m = 0; m < this.apdat_.limitedLotData_.Length; m++)
							{
								LimitedLotteryData limitedLotteryData = this.apdat_.limitedLotData_[m];
								if (limitedLotteryData != null)
								{
									for (int n = 0; n < limitedLotteryData.contents_.Length; n++)
									{
										if (limitedLotteryData.contents_[n][0] == box.data_.Get<CarKit>().GetData().id_)
										{
											limited = true;
											break;
										}
									}
								}
							}
							if (limited)
							{
								boxFrame = 4;
							}
						}
						this.apdat_.resLottery_.DrawSeb(g, boxX, boxY - boxHeight, box.seb_, boxFrame);
						float sparkleX = 0f;
						float sparkleY = 0f;
						int sparkleFrame = -1;
						if (box.mode_ >= 2)
						{
							int openFrame = box.frame_ - 10;
							if (box.mode_ == 3)
							{
								openFrame = 100;
							}
							if (openFrame > 0)
							{
								float itemX = boxX + 8f;
								float itemY = boxY - boxHeight + 3f;
								int itemLift = 8;
								if (lidOffset != int.MaxValue)
								{
									sprite = this.apdat_.resLottery_.seb[box.seb_].GetSprite(boxFrame + 1, 0);
									this.apdat_.resLottery_.DrawSeb(g, boxX, boxY - boxHeight - lidOffset, box.seb_, boxFrame + 1);
									g.PushClip(0f, boxY - boxHeight - lidOffset + sprite[7] + sprite[5] - 2f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
								}
								int itemOffset = 0;
								if (box.data_.type_ == 4)
								{
									itemOffset = 14;
									this.apdat_.DrawIcon(g, itemX - itemOffset, itemY - itemLift - itemOffset, box.data_.Get<ItemData>(), false);
								}
								else if (box.data_.type_ == 1)
								{
									itemOffset = 16;
									itemLift += 3;
									Parts parts = box.data_.Get<Parts>();
									if (parts.GetData().shadowClip_)
									{
										g.SetFigureClipBegin(true);
										this.apdat_.resLottery_.DrawSeb(g, boxX, boxY - boxHeight, box.seb_, boxFrame);
										g.SetFigureClipEnd();
										this.apdat_.DrawParts(g, itemX - itemOffset / 2, itemY - itemLift, parts, 100, this.apdat_.GetDrawParts(false, true, false, true, true), true, false);
										g.ClearFigureClip();
										this.apdat_.DrawParts(g, itemX - itemOffset / 2, itemY - itemLift, parts, 100, this.apdat_.GetDrawParts(false, false, true, true, true), true, false);
									}
									else
									{
										this.apdat_.DrawParts(g, itemX - itemOffset / 2, itemY - itemLift, parts, 100, this.apdat_.GetDrawParts(false, true, true, true, true), true, false);
									}
								}
								else if (box.data_.type_ == 9)
								{
									this.apdat_.DrawKit(g, (int)itemX - 10, (int)itemY - 9, box.data_.Get<CarKit>(), 1f, false, false);
								}
								if (lidOffset != int.MaxValue)
								{
									g.PopClip();
								}
								if (box.mode_ == 5 && box.frame_ > 20)
								{
									flashFrame = box.frame_ - 20;
									flashX = (int)itemX - 10;
									flashY = (int)itemY - 9;
									if (box.data_.type_ != 9)
									{
										flashX += 3;
									}
									if (box.frame_ == 21)
									{
										this.apdat_.PlaySe(14);
									}
									if (box.frame_ == SubForm.TYPE_SPONSOR_PAY)
									{
										this.apdat_.PlaySe(31);
									}
								}
								if (openFrame > 0 && box.mode_ == 2 && openFrame >= 12)
								{
									int sparkle = openFrame - 12;
									if (sparkle < this.apdat_.resCom_.seb[SubForm.TYPE_HEAD_SELECT].GetMaxFrame())
									{
										sparkleX = itemX;
										sparkleY = itemY - itemLift;
										sparkleFrame = sparkle;
										if (box.data_.type_ == 4)
										{
											sparkleX -= 6f;
											sparkleY -= 6f;
										}
										else if (box.data_.type_ == 1)
										{
											sparkleX -= 8f;
											sparkleY -= 12f;
										}
										else if (box.data_.type_ == 9)
										{
											sparkleX -= 13f;
											sparkleY -= 15f;
										}
									}
								}
							}
						}
						if (lidOffset != int.MaxValue)
						{
							this.apdat_.resLottery_.DrawSeb(g, boxX, boxY - boxHeight - lidOffset, box.seb_, boxFrame + 1);
						}
						if (sparkleFrame != -1)
						{
							this.apdat_.resCom_.DrawSeb(g, sparkleX, sparkleY, SubForm.TYPE_HEAD_SELECT, sparkleFrame);
						}
					}
				}
				if (flashFrame != -1)
				{
					float angle = (float)(flashFrame * 4);
					float rayScale = 0f;
					float rayScaleMax = 2f;
					int rayAlpha = 0;
					if (flashFrame < SubForm.TYPE_TUNE_MACHINE_LIST)
					{
						rayScale = Graph.Easing(0f, rayScaleMax, 16f, (float)flashFrame, 80f);
						rayAlpha = Graph.Easing(0, 255, 8, flashFrame, SubForm.TYPE_COMPOSE_EXECUTE);
					}
					else
					{
						rayScale = Graph.Easing(rayScaleMax, 0f, 8f, (float)(flashFrame - SubForm.TYPE_TUNE_MACHINE_LIST), -80f);
						rayAlpha = Graph.Easing(255, 0, 8, flashFrame - SubForm.TYPE_TUNE_MACHINE_LIST, -80);
					}
					float glowScale = 0f;
					float glowScaleMax = 3.2f;
					int glowAlpha = 0;
					if (flashFrame < SubForm.TYPE_TUNE_MACHINE_LIST)
					{
						glowScale = Graph.Easing(0f, glowScaleMax, 30f, (float)flashFrame, 80f);
						glowAlpha = Graph.Easing(0, 255, 8, flashFrame, SubForm.TYPE_COMPOSE_EXECUTE);
					}
					else
					{
						glowScale = Graph.Easing(glowScaleMax, 0f, 8f, (float)(flashFrame - SubForm.TYPE_TUNE_MACHINE_LIST), -80f);
						glowAlpha = Graph.Easing(255, 0, 8, flashFrame - SubForm.TYPE_TUNE_MACHINE_LIST, -80);
					}
					Matrix matrix = Matrix.Scale(rayScale, rayScale, 0f, 0f);
					matrix.PreRotate(angle, 0f, 0f);
					g.PushMatrix(matrix);
					g.SetRenderMode(1, glowAlpha, 255);
					this.apdat_.resLottery_.DrawSeb(g, (float)flashX, (float)flashY, 3, 0);
					g.SetRenderMode();
					g.PopMatrix();
					g.PushMatrix(Matrix.Scale(glowScale, glowScale, 0f, 0f));
					g.SetRenderMode(1, glowAlpha, 255);
					this.apdat_.resLottery_.DrawSeb(g, (float)flashX, (float)flashY, 3, 1);
					g.SetRenderMode();
					g.PopMatrix();
				}
			}
			if (this.lotMan_.effects_ != null)
			{
				for (int e = 0; e < this.lotMan_.effects_.Size(); e++)
				{
					int[] effect = (int[])this.lotMan_.effects_.ElementAt(e);
					if (effect[0] == 0)
					{
						int smokeFrame = effect[1] / 2;
						if (smokeFrame < this.apdat_.resCom_.seb[108].GetMaxFrame())
						{
							int smokeBaseX = -8;
							int smokeBaseY = boxBaseY + 22;
							int smokeX = smokeBaseX + effect[2];
							int smokeY = smokeBaseY + effect[3] - effect[4];
							this.apdat_.resCom_.DrawSeb(g, (float)smokeX, (float)smokeY, 108, smokeFrame);
						}
					}
					else if (effect[0] == 2)
					{
						int popFrame = effect[1];
						int popX = effect[2];
						int popY = effect[3] - effect[4];
						float popScale = Graph.Easing(1f, 0f, 5f, (float)popFrame, -40f);
						g.PushMatrix(Matrix.Scale(popScale, popScale, 0f, 0f));
						this.apdat_.resLottery_.DrawSeb(g, (float)popX, (float)popY, 5, 0);
						g.PopMatrix();
					}
				}
			}
			g.PopClip();
			if (this.thState_ == 0)
			{
				if ((this.mode_ == 1 || this.mode_ == 2) && active)
				{
					this.apdat_.DrawTopBar(g, this.Active(), -1, 1);
					int categoryY = this.view_.GetGameHeight() / 2 - SubForm.TYPE_OFFER;
					if (this.lotMan_.limitedLottery_ != null)
					{
						this.DrawFlier(g, this.view_.GetGameHeight() - SubForm.TYPE_UPGRADE_FINISH, this.lotMan_.limitedLottery_, this.frame2_++, this.lotMan_.limitedLotteries_);
						g.PushFont(8);
						g.SetColor(255, 255, 255);
						g.DrawStringBold(MyFormBase.LT("※複数当てると進化できるよ"), 160f, (float)(this.view_.GetGameHeight() - SubForm.TYPE_UPGRADE_FINISH), Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200), SubForm.TYPE_DUMMY1);
						g.PopFont();
					}
					if (this.mode_ == 2)
					{
						int swipeHeight = this.swipeBox_.ItemHeight + 25;
						int swipeY = categoryY + SubForm.TYPE_EVOLUTION_GROUP;
						swipeY -= Graph.Easing(20, 0, 5, this.frame_, SubForm.TYPE_COMPOSE_EXECUTE);
						int swipeAlpha = Graph.Easing(0, 255, 5, this.frame_, 0);
						g.PushRenderMode(1, swipeAlpha, 255 - swipeAlpha);
						this.swipeBox_.Draw(g, 0, swipeY, this.view_.GetGameWidth(), swipeHeight, new SwipeBox.ItemRender(this.LotterySelectRender));
						g.PopRenderMode();
					}
					for (int c = 0; c < this.lotMan_.categories_.Length; c++)
					{
						bool dimmed = this.mode_ == 2 && this.lotMan_.category_ != this.lotMan_.categories_[c].category_;
						int activeNum = 0;
						int[] categoryRect = this.lotMan_.DrawCategory(g, SubForm.TYPE_PARTS_INFO - (this.lotMan_.categories_.Length - 1) * SubForm.TYPE_COMPOSE_EXECUTE / 2 + c * SubForm.TYPE_COMPOSE_EXECUTE, categoryY, this.lotMan_.categories_[c], activeNum, dimmed, this.view_.CheckTouch(SubForm.TYPE_EVOLUTION_GROUP, c), this.mode_ == 1);
						GameView.AddTouch(g, SubForm.TYPE_EVOLUTION_GROUP, categoryRect[0], categoryRect[1], categoryRect[2], categoryRect[3], c);
					}
					this.lotMan_.scroll_++;
					g.PopOrigin();
				}
				else if (this.mode_ == 5)
				{
					if (this.lotMan_.boxes_ != null)
					{
						for (int b = 0; b < this.lotMan_.boxes_.Size(); b++)
						{
							LotObject resultBox = (LotObject)this.lotMan_.boxes_.ElementAt(b);
							int showFrame = -1;
							int showLength = 25;
							if (resultBox.mode_ == 2)
							{
								showFrame = resultBox.frame_ - 20;
							}
							if (resultBox.mode_ == 5)
							{
								showFrame = resultBox.frame_ - SubForm.TYPE_SPONSOR_PAY;
								showLength += 20;
							}
							if (showFrame >= 0)
							{
								int itemBoxAlpha = 255;
								if (showFrame < 10)
								{
									itemBoxAlpha = Graph.Easing(0, 255, 3, showFrame, 0);
								}
								else
								{
									itemBoxAlpha = Graph.Easing(255, 0, 3, showFrame - showLength, 0);
								}
								if (itemBoxAlpha == 0)
								{
									continue;
								}
								int itemBoxY = groundY - SubForm.TYPE_TRAINING + 14 + SubForm.TYPE_STORE;
								g.SetRenderMode(1, itemBoxAlpha, 255 - itemBoxAlpha);
								this.DrawGetItemBox(g, SubForm.TYPE_PARTS_INFO + (int)(resultBox.x_ - this.view_.GetGameWidth() / 2) / 3, itemBoxY + (int)resultBox.y_, resultBox, true, 2);
								g.SetRenderMode();
								break;
							}
						}
					}
					GameView.AddTouch(5);
				}
				else if (this.mode_ == 6 || this.mode_ == 7)
				{
					if (this.mode_ == 6)
					{
						this.DrawGetItemWindow(g, clipX, clipY, clipWidth, clipHeight, this.frame_, this.lotMan_.boxes_, true);
					}
					else
					{
						int closeFrame = 5 - this.frame_;
						if (0 <= closeFrame)
						{
							this.DrawGetItemWindow(g, clipX, clipY, clipWidth, clipHeight, closeFrame, this.lotMan_.boxes_, true);
						}
					}
				}
				if (this.mode_ == 3 || this.mode_ == 4)
				{
					bool pressed = this.view_.CheckTouch(SubForm.TYPE_ENTRY_RACE);
					int buttonX = SubForm.TYPE_PARTS_INFO;
					int buttonY = this.view_.GetGameHeight();
					if (this.mode_ == 3)
					{
						buttonY = Graph.Easing(buttonY + SubForm.TYPE_COMPOSE_EXECUTE, buttonY, 5, this.frame_ - 3, SubForm.TYPE_COMPOSE_EXECUTE);
					}
					this.apdat_.resLottery_.DrawSeb(g, 120f, (float)buttonY, 18, pressed ? 1 : 0);
					if (this.mode_ == 4 && !pressed)
					{
						int hintAlpha = Graph.Easing(0, 255, 2, this.frame_, 0);
						g.SetRenderMode(1, hintAlpha, 255 - hintAlpha);
						this.apdat_.resLottery_.DrawSeb(g, (float)buttonX, (float)(buttonY - SubForm.TYPE_DUMMY5 + this.loopCounter_ / 4 % 2 * 2), 19);
						g.SetRenderMode();
					}
					if (this.mode_ == 4)
					{
						GameView.AddTouch(g, SubForm.TYPE_ENTRY_RACE, buttonX - SubForm.TYPE_TRAINING, buttonY - 50 - 20, SubForm.TYPE_COMPOSE_EXECUTE, SubForm.TYPE_TRAINING, 0, TouchOption.Create().Margin(0, 0, 0, 0).Arg(new int[]
						{
							buttonX,
							buttonY
						}));
					}
				}
			}
			if (this.mode_ == 0 && this.frame_ >= 10)
			{
				g.SetColor(0, 0, 0, Graph.Easing(255, 0, 5, this.frame_ - 10, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
			}
			if (this.mode_ == SubForm.TYPE_DESIGNER_SELECT && this.frame_ < 10)
			{
				g.SetColor(0, 0, 0, Graph.Easing(0, 255, 5, this.frame_, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
			}
		}
	
		private void TYPE_FRIEND_INVITE_Draw(Graphics g)
		{
			int[] window = this.DrawWindow(g, 218, 186, MyFormBase.LT("紹介ﾎﾞｰﾅｽｷｬﾝﾍﾟｰﾝ"), 8, 24, 21, 4);
			int textX = window[9] + 10;
			int boxHeaderY = this.GetBoxHeaderY(window[6]);
			int charaX = window[9] + 15;
			int charaY = boxHeaderY + 16;
			int charaTouchId = 1310720;
			bool touched = this.view_.CheckTouch(3, charaTouchId);
			if (touched)
			{
				g.PushBlendMode(1, 255, 255, 255, SubForm.TYPE_MATCHRACE_RESULT);
			}
			this.apdat_.DrawResident(g, (float)charaX, (float)charaY, 1, 1, this.chara_);
			if (touched)
			{
				g.PopBlendMode();
			}
			GameView.AddTouch(g, 3, charaX - 10, charaY - 20, 20, 20, charaTouchId, TouchOption.Create().Keys(33554432).Margin(15, 15, 15, 15));
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			g.DrawString(MyFormBase.LT("起動された人数"), (float)(window[7] - 50), (float)(boxHeaderY + 2), 4);
			g.SetColor(30, 30, 30);
			g.DrawString(MyFormBase.LT("<0>人", (long)this.apdat_.save_.ints[SubForm.TYPE_SALE_CAR]), (float)(window[7] - 10), (float)(boxHeaderY + 2), 4);
			if (!touched)
			{
				int x = charaX;
				int y = charaY - 16 - this.loopCounter_ / 10 % 2;
				g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
				g.BeginLocalCoordination(ref x, ref y);
				string text = MyFormBase.LT("私をタッチ");
				int textWidth = g.StringWidth(text);
				this.apdat_.DrawFukidashiWindow(g, (float)x, (float)y, textWidth - 2, true);
				x -= textWidth / 2;
				y -= 15;
				g.SetColor(208, 214, 192);
				g.DrawString(text, (float)x, (float)(y + 1));
				g.SetColor(SubForm.TYPE_SALE_CAR, SubForm.TYPE_DUMMY5, 255);
				g.DrawString(text, (float)x, (float)y);
				g.EndLocalCoordination();
				g.PopMatrix();
			}
			int rowCount = 1 + this.apdat_.GetFriendInviteMax();
			int columnX = window[7] - SubForm.TYPE_EVOLUTION_GROUP;
			boxHeaderY = window[6] + 5;
			for (int i = 0; i < rowCount; i++)
			{
				bool received = false;
				string label;
				if (i == 0)
				{
					label = MyFormBase.LT("初の紹介ｱﾄﾞﾚｽ発行で…");
					received = (this.apdat_.save_.ints[SubForm.TYPE_MEMBER_MENU] == 1);
				}
				else
				{
					label = MyFormBase.LT(string.Empty, (long)i);
					received = (i - 1 < this.apdat_.save_.ints[SubForm.TYPE_MEMBER]);
				}
				g.SetColor(30, 30, 30);
				g.DrawString(label, (float)textX, (float)boxHeaderY);
				if (received)
				{
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					this.apdat_.resGame_.DrawSeb(g, (float)(columnX + (window[7] - columnX) / 2 - 6), (float)(boxHeaderY - 1), SubForm.TYPE_DUMMY3);
					g.PopMatrix();
				}
				else
				{
					int friendInviteBonus = this.apdat_.GetFriendInviteBonus();
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
					this.apdat_.resCom_.DrawSeb(g, (float)(window[7] - 10 - 32), (float)boxHeaderY, SubForm.TYPE_WAIRO_GIFT, 1);
					g.PopMatrix();
					this.apdat_.DrawNumImage(g, SubForm.TYPE_CAR_SHOP, (long)friendInviteBonus, (float)(window[7] - 10), (float)boxHeaderY, 0, 4);
				}
				boxHeaderY += 16;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine((float)(window[9] + 2), (float)(boxHeaderY - 1), (float)(window[7] - 2), (float)(boxHeaderY - 1), 1f);
				if (i == rowCount - 1)
				{
					g.DrawLine((float)columnX, (float)(window[6] + 2), (float)columnX, (float)(boxHeaderY - 1), 1f);
				}
			}
			boxHeaderY = window[8] - 20;
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			g.DrawString(MyFormBase.LT("このｷｬﾝﾍﾟｰﾝはあと<0>日で終了します", (long)this.apdat_.GetFriendInviteRemainDays()), 120f, (float)boxHeaderY, 2);
			boxHeaderY = this.GetBoxFooterY(window[8]);
			g.SetColor(0, 0, 0);
			int[] command = this.DrawCommand(g, MyFormBase.LT("紹介アドレスを発行する"), SubForm.TYPE_PARTS_INFO, boxHeaderY, 2, true, 10, true);
			GameView.AddTouch(g, 2, command[0], command[1], command[2], command[3], 0);
		}
	}
}
