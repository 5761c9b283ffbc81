/*
 * Implements a scrollable row or column of equally sized items with dragging, flick inertia and
 * tap selection. Init creates items_ and must run before Draw or OnTouchEvent. Each Draw advances
 * the scroll physics, positions every item, renders the nearby ones through an ItemRender delegate
 * and registers the touch area with GameView. OnTouchEvent hit-tests against the positions, scale_
 * and offsets stored by the last Draw. A decided index becomes visible through GetDecide after a
 * delay and stays until CancelDecide.
 */
using System;
using kairo.unity.ui;
using kairo.unity.surface;
using game;
using game.map;
using game.ui;
using system;
using surface;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.graph;

namespace game.ui
{
	public class SwipeBox
	{
		/// <summary>
		/// OnTouchEvent handles only events whose component carries this id together with
		/// componentKey_.
		/// </summary>
		private const int ID_SWIPEBOX = 20160204;
		private bool selectEnable_ = true;
		private int scrollBegin_ = 0;
		/// <summary>
		/// Scroll offset in pixels along the scroll axis. It may leave 0..scrollMaximum_ while
		/// dragging or flicking, and Draw then pulls it back.
		/// </summary>
		private int scrollValue_ = 0;
		private int scrollLargeChange_ = 0;
		private int scrollMaximum_ = 0;
		private bool isTouch_ = false;
		private bool isFlick_ = false;
		private bool brake_ = false;
		/// <summary>
		/// Pixels subtracted from scrollValue_ on each Draw. It is set from the drag samples when
		/// the touch ends, then divided by 1.75 every frame.
		/// </summary>
		private float scrollSpeed_ = 0;
		/// <summary>
		/// True from the start of a touch until the drag exceeds 4 pixels, so small jitter neither
		/// scrolls nor clears focus.
		/// </summary>
		private bool isLock_ = false;
		private int select_ = -1;
		/// <summary>
		/// Index of the decided item, or -1. While it is not -1, OnTouchEvent skips focus and drag
		/// handling.
		/// </summary>
		private int decide_ = -1;
		public bool focusLight_ = true;
		public bool focusScale_ = true;
		public bool scrollEnable_ = true;
		private int spaceLeft_;
		private int spaceTop_;
		private int spaceRight_;
		private int spaceBottom_;
		private int itemSpaceLeft_;
		private int itemSpaceTop_;
		private int itemSpaceRight_;
		private int itemSpaceBottom_;
		private int offsetX_;
		private int offsetY_;
		private SwipeItem focusItem_;
		private int focusFrame_;
		private ItemRender render_;
		public SwipeItem[] items_;
		private int decideDelay_;
		private int drawFrame_;
		private int firstSelect_;
		public int componentKey_;
		/// <summary>
		/// Ring buffer of the last 4 touch points in local coordinates, indexed by dragCount_
		/// modulo its length.
		/// </summary>
		private float[][] dragPoints_;
		private int dragCount_;
		public bool singleTouch_;
		public bool markerEnable_;
		public int decideDelayFrame_;
		public SwipeItem markItem_;
		public SwipeItem markDownItem_;
		public ItemRender lightRender_;
		public float scale_;


		public int ItemWidth { get; set; }
		public int ItemHeight { get; set; }
		public int ItemNum { get; set; }
		public int ItemSpace { get; set; }
		public bool Horizontal { get; set; }


		public bool SelectEnable
		{
			get { return selectEnable_; }
			set { selectEnable_ = value; }
		}
		
		
		/// <summary>
		/// Returns the larger of v and min, which makes min a lower bound. Draw uses it so that
		/// each spring-back step is at least 1 pixel.
		/// </summary>
		public int Min(int v, int min)
		{
			return min < v ? v : min;
		}
		
		
		/// <summary>
		/// Returns the smaller of v and max, which makes max an upper bound. Draw uses it for the
		/// spring-back above the maximum.
		/// </summary>
		public int Max(int v, int max)
		{
			return v < max ? v : max;
		}
		
		
		public void SetSpace(int left, int top, int right, int bottom)
		{
			this.spaceLeft_ = left;
			this.spaceTop_ = top;
			this.spaceRight_ = right;
			this.spaceBottom_ = bottom;
		}
		
		
		public void SetItemSpace(int left, int top, int right, int bottom)
		{
			this.itemSpaceLeft_ = left;
			this.itemSpaceTop_ = top;
			this.itemSpaceRight_ = right;
			this.itemSpaceBottom_ = bottom;
		}
		
		
		public void Draw(Graphics g, int x, int y, int width, int height, ItemRender render = null)
		{
			Draw(g, x, y, width, height, x + width / 2, render);
		}


		public void Draw(Graphics g, int x, int y, int width, int height, int center, ItemRender render = null)
		{
			GameView gameview = GameView.GetInstance();
			// OnTouchEvent uses scale_ to convert touch coordinates, so a Draw has to refresh it
			// before touches are handled.
			scale_ = gameview.GetScaleRatio() / g.GetScale();
			bool touchable = true;
			
			// While another component holds the touch, the box still draws but registers no touch
			// area this frame.
			if (gameview.IsTouch() && !gameview.CheckTouch(ID_SWIPEBOX, componentKey_) && scrollEnable_)
			{
				touchable = false;
			}
			
			if (render == null)
			{
				render = render_;
			}
			
			// The negated origin is added to touch coordinates, which puts them in the same local
			// space as item positions.
			this.offsetX_ = -g.GetOriginX();
			this.offsetY_ = -g.GetOriginY();
			
			if(!isTouch_)
			{
				if(isFlick_)
				{
					if(!brake_)
					{
						// r stays NaN unless this step would cross an edge, in which case it is
						// the fraction of the step that reaches the edge. With scrollValue_ 20 and
						// speed 50, r is 0.4: the box moves to 0, speed drops to 10, and the
						// remaining 0.6 of the step carries it to -6.
						float r = float.NaN;
						
						if(scrollValue_ - scrollSpeed_ < 0)
						{
							r = (float)(scrollValue_ / System.Math.Abs(scrollSpeed_));
						}
						
						if(scrollValue_ - scrollSpeed_ > scrollMaximum_)
						{
							r = (float)((scrollMaximum_-scrollValue_) / System.Math.Abs(scrollSpeed_));
						}
						
						if(float.IsNaN(r))
						{
							scrollValue_ -= (int)scrollSpeed_;
							scrollSpeed_ /= 1.75F;
						}
						else
						{
							// r is negative when scrollValue_ is already outside the range, and
							// clamping it to 0 keeps the first partial step from reversing.
							if(r < 0)
							{
								r = 0;
							}
							scrollValue_ -= (int)(scrollSpeed_ * r);
							scrollSpeed_ = scrollSpeed_ / 5F;
							scrollValue_ -= (int)(scrollSpeed_ * (1 - r));
							brake_ = true;
						}
					}
					else
					{
						scrollValue_ -= (int)scrollSpeed_;
						scrollSpeed_ /= 1.75F;
						
						// After braking, each frame pulls the overshoot back by a third, at least
						// 1 pixel. At -10 it moves 3 to -7; at -2 the third rounds to 0 and Min
						// lifts it to 1.
						if(scrollValue_ < 0)
						{
							scrollValue_ += Min((0 - scrollValue_) / 3, 1);
						}
						
						if(scrollValue_ > scrollMaximum_)
						{
							scrollValue_ += Max((scrollMaximum_ - scrollValue_) / 3, -1);
						}
					}
				}
				else
				{
					// Without a flick, leftover speed still decays and any overshoot snaps back by
					// half per frame, at least 1 pixel. With a maximum of 100, a value of 130
					// becomes 115.
					scrollValue_ -= (int)scrollSpeed_;
					scrollSpeed_ /= 1.75F;
					
					if(scrollValue_ < 0)
					{
						scrollValue_ += Min((0 - scrollValue_) / 2, 1);
					}
					
					if(scrollValue_ > scrollMaximum_)
					{
						scrollValue_ += Max((scrollMaximum_ - scrollValue_) / 2, -1);
					}
				}
			}
			
			// focusFrame_ rises to 2 while an item is focused and nothing is decided, and falls to
			// 0 otherwise. It drives the focus scale easing.
			if(focusItem_ != null && decide_ == -1)
			{
				focusFrame_++;
				
				if(focusFrame_ > 2)
				{
					focusFrame_ = 2;
				}
			}
			else
			{
				focusFrame_--;
				
				if(focusFrame_ < 0)
				{
					focusFrame_ = 0;
				}
			}
			
			// GetDecide reports -1 until this countdown, started from decideDelayFrame_, reaches
			// 0.
			if(decideDelay_ > 0)
			{
				decideDelay_--;
			}
			
			if(Horizontal)
			{
				// Five items of width 100 with spacing 10 give 10 + 5*110 = 560. In a 400-wide
				// box, scrollMaximum_ is then 160, and content shorter than the box yields 0.
				int absItemWidth = ItemSpace + ItemNum * (ItemWidth + ItemSpace);
				scrollLargeChange_ = width;
				scrollMaximum_ = absItemWidth - scrollLargeChange_;
				
				if(scrollMaximum_ < 0)
				{
					scrollMaximum_ = 0;
				}
				
				// Content that fits is placed around center; wider content starts at 0. Three such
				// items (340 wide) in a 400-wide box centred at x+200 start at sx 30.
				int sx = (center - (absItemWidth / 2) - x);
				
				if(sx + absItemWidth > width)
				{
					sx = width - absItemWidth;
				}
				
				if(sx < 0)
				{
					sx = 0;
				}
				
				if(drawFrame_ == 0)
				{
					// Runs only while drawFrame_ is 0. It centres item firstSelect_ and then
					// clamps: with sx 0, firstSelect_ 3 and the 560-wide example, 10 + 330 + 50 -
					// 200 = 190, clamped to 160.
					scrollValue_ = sx + ItemSpace + (firstSelect_ * (ItemWidth + ItemSpace)) + ItemWidth / 2 - (width / 2);
					if(scrollValue_ < 0)
					{
						scrollValue_ = 0;
					}
					
					if(scrollValue_ > scrollMaximum_)
					{
						scrollValue_ = scrollMaximum_;
					}
				}
				
				int xx = x + sx + ItemSpace - scrollValue_;
				int yy = y + height / 2 - (ItemHeight / 2);
				
				for(int i = 0; i < ItemNum; i++, xx += ItemWidth + ItemSpace)
				{
					SwipeItem item = items_[i];
					// Positions are stored even for items skipped below, because OnTouchEvent
					// hit-tests against x_ and y_.
					item.x_ = xx + item.OffsetX;
					item.y_ = yy + item.OffsetY;
					
					if(xx + ItemWidth + 60 < x)continue;
					if(x + width < xx - 60)continue;
					if(!item.Visible)continue;
				    
				    bool focus = items_[i] == focusItem_;
				    // focus_ is true only while this item renders, so the delegate can read Focus.
				    // It is reset to false afterwards.
				    item.focus_ = focus && decide_ == -1;
				    
					try
					{
						int x1 = xx + item.OffsetX;
						int y1 = yy + item.OffsetY;
						
						if(focus && focusScale_)
						{
							float k = Graph.Easing(1, 0.95F, 2, focusFrame_, 0);
							// Scales the focused item about its own centre by an easing of
							// focusFrame_. BeginLocalCoordination adjusts x1 and y1 for that
							// matrix, and both are undone after rendering.
							g.PushMatrix(Matrix.ScaleTemporary(k, k, (float)(item.Width / 2), (float)(item.Height / 2)));
							g.BeginLocalCoordination(ref x1, ref y1);
						}
						
						render(g, x1, y1, item.Width, item.Height, item);
						
						if(items_[i].focus_ && focusLight_)
						{
							if(lightRender_ != null)
							{
								lightRender_(g, x1, y1, item.Width, item.Height, item);
							}
							else
							{
								g.PushRenderMode(1, 128, 255);
								render(g, x1, y1, item.Width, item.Height, item);
								g.PopRenderMode();
							}
						}
						
						if(focus && focusScale_)
						{
							g.EndLocalCoordination();
							g.PopMatrix();
						}
						
						if(markerEnable_ && markItem_ == items_[i] && !gameview.IsTouch())
						{
							// Queues a delayed paint of the marked item's rectangle in absolute
							// coordinates, widened by 4 pixels on each side and 2 pixels above and
							// below.
							gameview.AddDelayPaintBuffer(g, new int[]{1, x1 + g.GetOriginX() - 4, y1 + g.GetOriginY() - 2, item.Width + 8, item.Height + 4});
						}
						
						item.focus_ = false;
					}
					catch(System.Exception ex)
					{
						Log.Info(ex);
					}
				}
				
				FormManagerBase formManager = IApplication.GetCurrentApp().GetFormManager();
				
				// Only the top form registers touch areas. Returning here, or below when
				// registTouch is false, skips drawFrame_++, so the first-frame scroll placement
				// runs again on the next Draw.
				if(formManager.GetCurrentForm() != formManager.GetTopForm())
				{
					return;
				}
				
				int origin_x = 0;
				int origin_y = 0;
				
				if(g != null)
				{
					origin_x = g.GetOriginX();
					origin_y = g.GetOriginY();
					x += origin_x;
					y += origin_y;
					// Touch areas use absolute coordinates, so the origin is zeroed here and
					// restored in finally, even on the early return.
					g.SetOrigin(0, 0);
				}
				
				int draw_x = x;
				int draw_y = y;
				
				try
				{
					if(!gameview.registTouch)
					{
						return;
					}
					
					int x1 = x;
					int x2 = x + width;
					int y1 = y;
					int y2 = y + height;
					
					x = x1;
					y = y1;
					width = x2 - x1;
					height = y2 - y1;
					
					// If this Graphics' scale differs from the view's, the rectangle is rescaled
					// about the origin by their ratio. At 0.5, a 400-wide area 100 pixels past the
					// origin becomes 200 wide and 50 pixels past it.
					if(g != null && g.GetScale() != gameview.GetScaleRatio())
					{
						double gamescale = (double)g.GetScale() / gameview.GetScaleRatio();
						x = origin_x + (int)((x - origin_x) * gamescale);
						y = origin_y + (int)((y - origin_y) * gamescale);
						width = (int)(width * gamescale);
						height = (int)(height * gamescale);
					}
					
					if(touchable)
					{
						TouchComponent tc = gameview.AddTouchComponent(ID_SWIPEBOX, x - spaceLeft_, y - spaceTop_, width + spaceLeft_ + spaceRight_, height + spaceTop_ + spaceBottom_, componentKey_, TouchOption.Create(4));
						tc.SetPaint(draw_x, draw_y);
					}
				}
				finally
				{
					if(g != null)
					{
						g.SetOrigin(origin_x, origin_y);
					}
				}
			}
			else
			{
				// Mirrors the horizontal layout on the y axis. Items are centred across the box,
				// and short content is centred in it without using center.
				int absItemHeight = ItemSpace + ItemNum * (ItemHeight + ItemSpace);
				scrollLargeChange_ = height;
				scrollMaximum_ = absItemHeight - scrollLargeChange_;
				
				if(scrollMaximum_ < 0)
				{
					scrollMaximum_ = 0;
				}
				
				int sy = height / 2 - (absItemHeight / 2);
				
				if(sy < 0)
				{
					sy = 0;
				}
				
				if(drawFrame_ == 0)
				{
					scrollValue_ = sy + ItemSpace + (firstSelect_ * (ItemHeight + ItemSpace)) + ItemHeight / 2 - (height / 2);
					if(scrollValue_ < 0)
					{
						scrollValue_ = 0;
					}
					
					if(scrollValue_ > scrollMaximum_)
					{
						scrollValue_ = scrollMaximum_;
					}
				}
				
				int xx = x + width / 2 - (ItemWidth / 2);
				int yy = y + sy + ItemSpace - scrollValue_;

				for(int i = 0; i < ItemNum; i++, yy += ItemHeight + ItemSpace)
				{
					SwipeItem item = items_[i];
					item.x_ = xx + item.OffsetX;
					item.y_ = yy + item.OffsetY;
					
					if(yy + ItemHeight + 60 < y)continue;
					if(y + height < yy - 60)continue;
					if(!item.Visible)continue;
				    
				    bool focus = items_[i] == focusItem_;
				    item.focus_ = focus && decide_ == -1;
				    
					try
					{
						int x1 = xx + item.OffsetX;
						int y1 = yy + item.OffsetY;
						
						if(focus && focusScale_)
						{
							float k = Graph.Easing(1, 0.95F, 2, focusFrame_, 0);
							g.PushMatrix(Matrix.ScaleTemporary(k, k, (float)(item.Width / 2), (float)(item.Height / 2)));
							g.BeginLocalCoordination(ref x1, ref y1);
						}
						
						render(g, x1, y1, item.Width, item.Height, item);
				        
						// This layout always draws the highlight by re-rendering under a pushed
						// render mode; lightRender_ is not consulted.
						if(items_[i].focus_ && focusLight_)
						{
							g.PushRenderMode(1, 128, 255);
							render(g, x1, y1, item.Width, item.Height, item);
							g.PopRenderMode();
						}
						
						if(focus && focusScale_)
						{
							g.EndLocalCoordination();
							g.PopMatrix();
						}
						
						item.focus_ = false;
					}
					catch(System.Exception ex)
					{
						Log.Info(ex);
					}
				}
				
				FormManagerBase formManager = IApplication.GetCurrentApp().GetFormManager();
				
				if(formManager.GetCurrentForm() != formManager.GetTopForm())
				{
					return;
				}
				
				int origin_x = 0;
				int origin_y = 0;
				
				if(g != null)
				{
					origin_x = g.GetOriginX();
					origin_y = g.GetOriginY();
					x += origin_x;
					y += origin_y;
					g.SetOrigin(0, 0);
				}
				
				int draw_x = x;
				int draw_y = y;
				
				try
				{
					if(!gameview.registTouch)
					{
						return;
					}
					
					int x1 = x;
					int x2 = x + width;
					int y1 = y;
					int y2 = y + height;
					
					x = x1;
					y = y1;
					width = x2 - x1;
					height = y2 - y1;
					
					if(g != null && g.GetScale() != gameview.GetScaleRatio())
					{
						double gamescale = (double)g.GetScale() / gameview.GetScaleRatio();
						x = origin_x + (int)((x - origin_x) * gamescale);
						y = origin_y + (int)((y - origin_y) * gamescale);
						width = (int)(width * gamescale);
						height = (int)(height * gamescale);
					}
					
					if(touchable)
					{
						TouchComponent tc = gameview.AddTouchComponent(ID_SWIPEBOX, x - spaceLeft_, y - spaceTop_, width + spaceLeft_ + spaceRight_, height + spaceTop_ + spaceBottom_, componentKey_, TouchOption.Create(4));
						tc.SetPaint(draw_x, draw_y);
					}
				}
				finally
				{
					if(g != null)
					{
						g.SetOrigin(origin_x, origin_y);
					}
				}
			}
			
			drawFrame_++;
		}


		/// <summary>
		/// Allocates items_ with each item's index and size, plus the 4-slot drag buffer, and
		/// clears focus and any decision. Scroll state, markers and drawFrame_ are left unchanged,
		/// so a later Init does not re-centre on firstSelect_.
		/// </summary>
		public void Init(int itemWidth, int itemHeight, int itemNum, int itemSpace, bool horizontal = true)
		{
			ItemWidth = itemWidth;
			ItemHeight = itemHeight;
			ItemNum = itemNum;
			ItemSpace = itemSpace;
			Horizontal = horizontal;
			
			focusItem_ = null;
			decide_ = -1;
			dragPoints_ = new float[4][];
	        
	        for (int i = 0; i < dragPoints_.Length; i++)
	        {
				dragPoints_[i] = new float[2];
	        }
	        
			dragCount_ = 0;
			items_ = new SwipeItem[ItemNum];
			
			for(int i = 0; i < items_.Length; i++)
			{
				items_[i] = new SwipeItem();
				items_[i].index_ = i;
				items_[i].width_ = ItemWidth;
				items_[i].height_ = ItemHeight;
				items_[i].focus_ = false;
			}
		}
		
		
		public SwipeItem[] GetItems()
		{
			return items_;
		}
		
		
		public void SetSelect(int index)
		{
			firstSelect_ = index;
		}
		
		
		public int GetDecide()
		{
			if(decideDelay_ > 0)
			{
				return -1;
			}
			return decide_;
		}
		
		
		public int GetSelect()
		{
			return select_;
		}
		
		
		public void CancelDecide()
		{
			decide_ = -1;
			focusItem_ = null;
		}
		
		
		public int GetScrollValue()
		{
			return scrollValue_;
		}
		
		
		public int GetScrollLargeChange()
		{
			return scrollLargeChange_;
		}
		
		
		public int GetScrollMaximum()
		{
			return scrollMaximum_;
		}
		
		
		public void SetRender(ItemRender render)
		{
			render_ = render;
		}
		
		
		public bool OnTouchEvent(TouchEvent e)
		{
			// Maps event coordinates into the space of the last Draw, which is the same space as
			// item x_ and y_.
			int ex = (int)(e.x * scale_) + this.offsetX_;
			int ey = (int)(e.y * scale_) + this.offsetY_;
			
			// Returns false for events addressed to this box and true for all others.
			if(e.component.id == ID_SWIPEBOX && e.component.value == componentKey_)
			{
				if(decide_ == -1)
				{
					// Starts a gesture: it stops any flick, records the starting scroll and
					// restarts the drag buffer with this point. When selection is enabled, it
					// focuses the first enabled item whose rectangle, widened by the SetItemSpace
					// margins, contains the point. markItem_ moves into markDownItem_ so that a
					// release can detect a second tap on the same item.
					if(e.type == 0 || (!scrollEnable_ && (e.type == 7 || e.type == 4)))
					{
						this.markDownItem_ = this.markItem_;
						this.markItem_ = null;
						scrollBegin_ = scrollValue_;
						isTouch_ = true;
						focusItem_ = null;
						isLock_ = true;
						isFlick_ = false;
						brake_ = false;
						dragCount_ = 0;
						scrollSpeed_ = 0;
						int n = dragCount_ % dragPoints_.Length;
						dragPoints_[n][0] = ex;
						dragPoints_[n][1] = ey;
						dragCount_++;
						
						if(SelectEnable)
						{
							foreach(SwipeItem item in items_)
							{
								if(item.Enable &&
								   item.x_ - itemSpaceLeft_ <= ex && ex <= item.x_ + itemSpaceRight_ + item.Width &&
								   item.y_ - itemSpaceTop_ <= ey && ey <= item.y_ + itemSpaceBottom_ + item.height_)
								{
									focusItem_ = item;
								    focusFrame_ = 0;
									break;
								}
							}
						}
					}
	
					if(e.type == 13)
					{
						int n = dragCount_ % dragPoints_.Length;
						dragPoints_[n][0] = ex;
						dragPoints_[n][1] = ey;
						dragCount_++;
					}
					
					if(e.type == 7 && scrollEnable_)
					{
						int move_v = e.dx;
						
						if(!Horizontal)
						{
							move_v = e.dy;
						}
						
						// Once the move exceeds 4 pixels, the lock stays off for the rest of the
						// gesture. Past an edge only half the excess is applied, so scrollBegin_
						// 10 and a move of 30 give -20, halved to -10. Unlocking clears focus, so
						// a drag never decides.
						if(System.Math.Abs(move_v) > 4 || !isLock_)
						{
							isLock_ = false;
							
							if(scrollEnable_)
							{
								scrollValue_ = scrollBegin_ - move_v;
								
								if(scrollValue_ < 0)
								{
									scrollValue_ /= 2;
								}
								
								if(scrollValue_ > scrollMaximum_)
								{
									scrollValue_ = (int)(scrollMaximum_ + (scrollValue_ - scrollMaximum_) / 2);
								}
							}
							
							focusItem_ = null;
						}
					}
				}
				
				// Runs even after a decision, so types 1 and 6 always clear isTouch_.
				if(e.type == 1 || e.type == 6 || e.type == 0 || (!scrollEnable_ && (e.type == 7 || e.type == 4)))
				{
					if(e.type == 1 || e.type == 6)
					{
						isTouch_ = false;
					}
					
					if(SelectEnable)
					{
						if(e.type == 6)
						{
							focusItem_ = null;
						}
						
						if(singleTouch_ && e.type == 1)
						{
							focusItem_ = null;
						}
						
						if(focusItem_ != null)
						{
							select_ = focusItem_.Index;
						}
						
						// The focused item is decided here. With markerEnable_, the first tap only
						// marks the item, and a tap on the item that was already marked decides
						// it.
						if(e.type == 1 || (singleTouch_ && e.type == 0))
						{
							if(focusItem_ != null)
							{
								if(markerEnable_ && markDownItem_ != focusItem_)
								{
									markItem_ = focusItem_;
									select_ = focusItem_.Index;
								}
								else
								{
									decide_ = focusItem_.Index;
									decideDelay_ = decideDelayFrame_;
								}
							}
						}
					}
					
					if (e.type == 1 && scrollEnable_)
					{
						float tw = 0;
						float th = 0;

						// Speed is the largest-magnitude delta among up to 3 recent consecutive
						// sample pairs; with dragCount_ 6, the pairs are slots 0→1, 3→0 and 2→3. A
						// locked gesture or a single sample leaves speed at 0, so no flick starts.
						if(dragCount_ >= 2 && !isLock_)
						{
							for (int i = 0; i < 3 && i < dragCount_ - 1; i++)
							{
								int begin = (dragCount_ - i - 2 + dragPoints_.Length) % dragPoints_.Length;
								int end = (dragCount_ - i - 1 + dragPoints_.Length) % dragPoints_.Length;
								float dw = dragPoints_[end][0] - dragPoints_[begin][0];
								float dh = dragPoints_[end][1] - dragPoints_[begin][1];
								
								if(System.Math.Abs(tw) < System.Math.Abs(dw))
								{
									tw = dw;
								}
								
								if (System.Math.Abs(th) < System.Math.Abs(dh))
								{
									th = dh;
								}
							}
						}
						
						scrollSpeed_ = tw;
						
						if(!Horizontal)
						{
							scrollSpeed_ = th;
						}
						
						if(System.Math.Abs(scrollSpeed_) >= 1)
						{
							isFlick_ = true;
						}
					}
				}
				
				return false;
			}

			return true;
		}
		
		
		public void ResetMarker()
		{
			this.markItem_ = null;
		}
		
		
		public void SetMarker(int index)
		{
			this.markItem_ = null;
			
			foreach (SwipeItem s in this.items_)
			{
				if(s.Index == index)
				{
					this.markItem_ = s;
					break;
				}
			}
		}
		
		
		public void SetLightRender(ItemRender render)
		{
			this.lightRender_ = render;
		}
		
		
		public bool IsTouch()
		{
			GameView gameview = GameView.GetInstance();
			return gameview.CheckTouch(ID_SWIPEBOX, this.componentKey_);
		}
		
		
		public delegate void ItemRender(Graphics g, int x, int y, int width, int height, SwipeItem item);
		
		
		/// <summary>
		/// Init sets each item's index and size, and Draw writes x_, y_ and, briefly, focus_.
		/// Enable gates hit-testing and Visible gates rendering.
		/// </summary>
		public class SwipeItem
		{
			internal int index_;
			internal bool focus_;
			internal int x_;
			internal int y_;
			internal int width_;
			internal int height_;
			internal bool enable_ = true;
			internal bool visible_ = true;


			public int Index
			{
				get { return index_; }
			}
			
			
			public bool Focus
			{
				get { return focus_; }
			}
			
			
			public int Width
			{
				get { return width_; }
			}
			
			
			public int Height
			{
				get { return height_; }
			}
			
			
			public bool Enable
			{
				get { return enable_; }
				set { enable_ = value; }
			}
			
			
			public bool Visible
			{
				get { return visible_; }
				set { visible_ = value; }
			}


			public int OffsetX { get; set; }
			public int OffsetY { get; set; }
		}
	}
}
