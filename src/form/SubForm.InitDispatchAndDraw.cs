/*
 * Prepares and draws a sub-form whose behaviour is chosen by `type_`. `Init` resets per-open state
 * and hands off to a type-specific initializer, and a few types are set up inline. `Draw` wraps
 * drawing in a window, works out a centred origin for a 240-pixel layout, draws any menu overlays,
 * then calls `_draw` in local coordinates and adds the popup panel on top.
 * `TYPE_PARKING_SELECT_Init` and `TYPE_RECEIVED_MARKET_Init` fill `list1_`, `page_` and `mode_`
 * and edit saved data before any drawing happens.
 */
using System;
using System.Collections.Generic;
using main;
using data;
using game;
using game.ui;
using game.map;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using kairo;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
		public override bool Init()
		{
			base.Init();
			
			store_ = Store.GetInstance();
			canvas_.DecideKeyState();
			jingle_ = -1;
			
			frame_ = 0;

			// This list is passed only to `TYPE_MEC_TRAINING_MEMBER_Init`; every other branch
			// ignores it.
			List<int> list = new List<int>();
			// An auto save is reserved on the game form only when column 4 of this type's config
			// row is 1 and the form at index 0 has id 3.
			if( configData_[type_][4] == 1 )
			{
				if( formMan_.GetForm(0).GetId() == 3 )
				{
					apdat_.frmGame_.ReserveAutoSave = true;
				}
			}
			// Each `type_` runs at most one branch. Several types share one initializer, which
			// then tells them apart by `type_` itself.
			if( type_ == 2 )
			{
				TYPE_MAIN_MENU_Init();
			}
			else if( type_ == 5 )
			{
				TYPE_RACE_MENU_Init();
			}
			else if( type_ == 6 )
			{
				TYPE_OFFICE_MENU_Init();
			}
			else if( type_ == 7 )
			{
				TYPE_GRANDPRIX_MENU_Init();
			}
			else if( type_ == TYPE_MEMBER_MENU )
			{
				TYPE_MEMBER_MENU_Init();
			}
			else if( type_ == 4 )
			{
				TYPE_SYSTEM_MENU_Init();
			}
			else if( type_ == TYPE_TALENT_MENU )
			{
			}
			else if( type_ == TYPE_TUNE_MACHINE_LIST )
			{
				TYPE_TUNE_MACHINE_LIST_Init();
			}
			else if( type_ == 34 )
			{
				TYPE_TUNE_PARTS_LIST_Init();
			}
			else if( type_ == 19 )
			{
			}
			else if( type_ == TYPE_TRAINING )
			{
				TYPE_TRAINING_Init();
			}
			else if( type_ == TYPE_SPONSOR_PAY )
			{
				TYPE_SPONSOR_PAY_Init();
			}
			else if( type_ == TYPE_ENTRY_RACE || type_ == TYPE_ENTRY_GRANDPRIX || type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE )
			{
				TYPE_ENTRY_RACE_Init();
			}
			else if( type_ == TYPE_ANALYSIS )
			{
				TYPE_ANALYSIS_Init();
			}
			else if( type_ == 10 )
			{
			}
			else if( type_ == 9 )
			{
				TYPE_CONFIG_Init();
			}
			else if( type_ == 11 )
			{
				TYPE_SAVE_Init();
			}
			else if( type_ == 12 )
			{
			}
			else if( type_ == 64 )
			{
				TYPE_SETUP_Init();
			}
			else if( type_ == 14 )
			{
				TYPE_CLEARPOINT_Init();
			}
			else if( type_ == 8 )
			{
				TYPE_EVENT_Init();
			}
			else if( type_ == 17 )
			{
				TYPE_SAVE_MENU_Init();
			}
			else if( type_ == 18 )
			{
				TYPE_MAKE_TEAM_Init();
			}
			else if( type_ == TYPE_REPAIR_CAR )
			{
				TYPE_REPAIR_CAR_Init();
			}
			else if( type_ == 20 || type_ == 111 || type_ == TYPE_RACE_READY_RETRY )
			{
				TYPE_RACE_READY_Init();
			}
			else if( type_ == TYPE_MEMBERLIST || type_ == TYPE_ASSIGN_CHANGE )
			{
				TYPE_MEMBERLIST_Init();
			}
			else if( type_ == TYPE_OFFERLIST )
			{
				TYPE_OFFERLIST_Init();
			}
			else if( type_ == 22 )
			{
				TYPE_TEAMINFO_Init();
			}
			else if( type_ == TYPE_GROUPINFO )
			{
				TYPE_GROUPINFO_Init();
			}
			else if( type_ == 30 )
			{
				TYPE_CREATE_CAR_Init();
			}
			else if( type_ == 29 )
			{
				TYPE_LABORATORY_Init();
			}
			else if( type_ == TYPE_GETITEM )
			{
				TYPE_GETITEM_Init();
			}
			else if( type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT )
			{
				TYPE_GARAGE_Init();
			}
			else if( type_ == TYPE_PARKING_SELECT )
			{
				TYPE_PARKING_SELECT_Init();
			}
			else if( type_ == 27 )
			{
				TYPE_SPONSOR_CONTRACT_Init();
			}
			else if( type_ == TYPE_DEVELOPED_MACHINE )
			{
				TYPE_DEVELOPED_MACHINE_Init();
			}
			else if( type_ == TYPE_COMPOSE_PARTS_SELECT )
			{
				TYPE_COMPOSE_PARTS_SELECT_Init();
			}
			else if( type_ == TYPE_COMPOSE_MATERIAL )
			{
				TYPE_COMPOSE_MATERIAL_Init();
			}
			else if( type_ == TYPE_COMPOSE_EXECUTE )
			{
				TYPE_COMPOSE_EXECUTE_Init();
			}
			else if( type_ == TYPE_EQUIP_PARTS )
			{
				TYPE_EQUIP_PARTS_Init();
			}
			else if( type_ == TYPE_HEAD_SELECT )
			{
				TYPE_HEAD_SELECT_Init();
			}
			else if( type_ == TYPE_BUILD_INFO )
			{
				TYPE_BUILD_INFO_Init();
				// Only the three lab building models play the garage sound, and only if a building
				// is set.
				if( building_ != null )
				{
					if( building_.model_.id_ == (int)ID.LAB || building_.model_.id_ == (int)ID.NEOLAB || building_.model_.id_ == (int)ID.HRDLAB )
					{
						apdat_.PlaySe((int)SE.GARAGE);
					}
				}
			}
			else if( type_ == TYPE_UPGRADE_FINISH )
			{
				TYPE_UPGRADE_FINISH_Init();
			}
			else if( type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT )
			{
				TYPE_STORE_Init();
        	}
			else if( type_ == TYPE_BUILD )
			{
				TYPE_BUILD_Init();
			}
			else if( type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS
					 || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT )
			{
				TYPE_GIFT_Init();
			}
			else if( type_ == TYPE_SHOP_SELECT )
			{
			}
			else if( type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP
					 || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP )
			{
				TYPE_CAR_SHOP_Init();
			}
			else if( type_ == TYPE_FRIEND_INVITE )
			{
				TYPE_FRIEND_INVITE_Init();
			}
			else if( type_ == TYPE_LOTTERY )
			{
				TYPE_LOTTERY_Init();
			}
			else if( type_ == TYPE_GARAGE_LIST )
			{
				TYPE_GARAGE_LIST_Init();
			}
			else if( type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103 )
			{
				TYPE_DESIGNER_SELECT_Init();
			}
			else if( type_ == 100 || type_ == 102 || type_ == 104 )
			{
				TYPE_DESIGN_Init();
			}
			else if( type_ == 105 )
			{
				TYPE_NITRO_CHARGE_Init();
			}
			else if( type_ == 107 )
			{
				TYPE_TECHNOLOGY_Init();
			}
			else if( type_ == 109 )
			{
				TYPE_TECHNOLOGY_LVUP_Init();
			}
			else if( type_ == 110 )
			{
				TYPE_PRESENT_Init();
			}
			else if( type_ == TYPE_LEVELUP )
			{
				TYPE_LEVELUP_Init();
			}
			else if( type_ == TYPE_MEC_TRAINING_PLAN )
			{
				TYPE_MEC_TRAINING_PLAN_Init();
			}
			else if( type_ == TYPE_MEC_TRAINING_SELECT )
			{
			}
			else if( type_ == TYPE_MEC_TRAINING_MEMBER )
			{
				TYPE_MEC_TRAINING_MEMBER_Init(list);
			}
			else if( type_ == TYPE_MEC_TRAINING_RESULT )
			{
				TYPE_MEC_TRAINING_RESULT_Init();
			}
			else if( type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO )
			{
				TYPE_LVUP_SKILL_SELECT_Init();
			}
			else if( type_ == TYPE_LVUP_SKILL )
			{
				TYPE_LVUP_SKILL_Init();
			}
			else if( type_ == TYPE_PARTS_INFO )
			{
				TYPE_PARTS_INFO_Init();
			}
			else if( type_ == TYPE_RANKUP )
			{
				TYPE_RANKUP_Init();
			}
			else if( type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST )
			{
				TYPE_ENTRY_LIST_Init();
			}
			else if( type_ == TYPE_LICENSE )
			{
				TYPE_LICENSE_Init();
			}
			else if( type_ == TYPE_LOGIN_BONUS )
			{
				TYPE_LOGIN_BONUS_Init();
			}
			else if( type_ == TYPE_LOGIN_NEWS )
			{
				TYPE_LOGIN_NEWS_Init();
			}
			else if( type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE )
			{
				TYPE_MATCHRACE_ENTRY_Init();
			}
			else if( type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT )
			{
				TYPE_MATCHRACE_RESULT_Init();
			}
			else if( type_ == TYPE_MATCHRACE_LOG )
			{
				TYPE_MATCHRACE_LOG_Init();
			}
			else if( type_ == TYPE_TUNEUPD_MACHINE )
			{
				TYPE_TUNEUPD_MACHINE_Init();
			}
			else if( type_ == TYPE_CAR_COLOR_SELECT )
			{
				TYPE_CAR_COLOR_SELECT_Init();
			}
			else if( type_ == TYPE_OFFER )
			{
				TYPE_OFFER_Init();
			}
			else if( type_ == TYPE_BUILD_LIST )
			{
				TYPE_BUILD_LIST_Init();
			}
			else if( type_ == TYPE_USE_TOOL )
			{
				TYPE_USE_TOOL_Init();        
			}
			else if( type_ == TYPE_EVOLUTION_WINDOW )
			{
				TYPE_EVOLUTION_WINDOW_Init();
			}
			else if( type_ == TYPE_EVOLUTION )
			{
				TYPE_EVOLUTION_Init();
			}
			else if( type_ == 1 )
			{
				TYPE_DIALOG_Init();
			}
			else if( type_ == TYPE_OWNER_INFO )
			{
				TYPE_OWNER_INFO_Init();
			}
			else if( type_ == TYPE_OWNER_SKILL )
			{
				TYPE_OWNER_SKILL_Init();
			}
			else if( type_ == TYPE_BUILD_UPGRADE )
			{
				TYPE_BUILD_UPGRADE_Init();
			}
			else if( type_ == TYPE_TECH_UPGRADE )
			{
				TYPE_TECH_UPGRADE_Init();
			}
			else if( type_ == TYPE_USE_CHARA_TOOL )
			{
				TYPE_USE_CHARA_TOOL_Init();
			}
			else if( type_ == TYPE_LICENSE_ACQUIRE )
			{
				TYPE_LICENSE_ACQUIRE_Init();
			}
			else if( type_ == TYPE_FRIENDAUB_GET )
			{
				TYPE_FRIENDAUB_GET_Init();
			}
			else if( type_ == TYPE_FRIENDAUB_EDIT )
			{
				TYPE_FRIENDAUB_EDIT_Init();		
			}
			else if( type_ == TYPE_NEW_ENTRY )
			{
				TYPE_NEW_ENTRY_Init();
			}
			else if( type_ == TYPE_BOX_OPEN )
			{
				TYPE_BOX_OPEN_Init();
			}
			else if( type_ == TYPE_MARKET_NOTES )
			{
				bool ret;
				// This type returns its initializer's result directly, so `SetSoftLabel` below is
				// skipped for it even when the form is active.
				ret = TYPE_MARKET_NOTES_Init();
				return ret;
			}
			else if( type_ == TYPE_BILLING_ERR )
			{
				TYPE_BILLING_ERR_Init();
			}
			else if( type_ == TYPE_BUY_BILLING_ITEM )
			{
				TYPE_BUY_BILLING_ITEM_Init();
			}
			else if( type_ == TYPE_RECEIVED_MARKET )
			{
				TYPE_RECEIVED_MARKET_Init();
			}
			else if( type_ == TYPE_RECEIVED_INSTALLBONUS )
			{
			}
			else if( type_ == TYPE_MARKET_RIREKI )
			{
				TYPE_MARKET_RIREKI_Init();
			}
			else if( type_ == TYPE_CHINDON )
			{
				TYPE_CHINDON_Init();
			}
			else if( type_ == TYPE_SHARE )
			{
				base.ThreadStart(12, null);
			}
			else if( type_ == TYPE_FAME_EVENT )
			{
				// Sets up six resource slots and a single event id, selects the first event, and
				// stores jingle 5 in place of the -1 set at the top.
				resEvents_ = new ResourceManager[6];
				eventIds_ = new int[]{5};
				SetEvent(0);

				jingle_ = 5;
				ary2_ = new java.util.Vector();
			}
			else if( type_ == TYPE_FAME_LIST )
			{
				List<int> list2 = new List<int>();
				// Null entries are skipped, and only acquired cars are kept, by `id_`.
				foreach( CarData cd in apdat_.carData_ )
				{
					if( cd == null )
					{
						continue;
					}
					if( cd.acquired_ )
					{
						list2.Add(cd.id_);
					}
				}

				list1_ = list2.ToArray();
				// Sorts in descending order of `ADD_RATIO`. With x at 1.2 and y at 1.5, the
				// comparator returns 1, so x is placed after y. Whenever y's ratio is not strictly
				// greater, it returns -1.
				ArrayUtil.Sort( list1_, delegate(int x, int y) {
					
					Data dat;
					Data dat2;
					dat = apdat_.GetData((long)x, CarMSTData.NUM);
					dat2 = apdat_.GetData((long)y, CarMSTData.NUM);

					return dat2.getDouble(CarMSTData.ADD_RATIO) - dat.getDouble(CarMSTData.ADD_RATIO) > 0 ? 1 : -1;
				});
			}
			else if( type_ == TYPE_LT_003 )
			{
				ary1_ = new java.util.Vector();
				// Flattens every script in `PHASE_STR` into one vector, keeping script order and
				// then string order.
				foreach( string[] script in PHASE_STR )
				{
					foreach( string str in script )
					{
						ary1_.Add(str);
					}
				}
			}
			// Soft labels are set only while the form is active; `Init` still returns true when it
			// is not.
			if( Active() )
            {
                SetSoftLabel();
            }

            return true;
        }

		private void TYPE_PARKING_SELECT_Init()
		{
			// Starts from the building's parking list. For a `LAB` building it is replaced by
			// every garage car whose `state_` is not 1.
			List<Car> list = apdat_.GetParkingCarList(building_);
			if( building_.model_.id_ == (int)ID.LAB )
			{
				list.Clear();
				for( int i = 0; i < apdat_.garage_.Count; i++ )
				{
					Car car = apdat_.garage_[i];
					if( car.state_ != 1 )
					{
						list.Add(car);
					}
				}
			}
			java.util.Vector vector = new java.util.Vector();
			for( int j = 0; j < list.Count; j++ )
			{
                // `BeginEquip` is called on every listed car before it is browsed.
                list[j].BeginEquip();
				// `list1_` stores garage indices rather than positions in the filtered list. With
				// garage [A,B,C] and list [A,C], it becomes {0,2}.
				vector.AddElement(new java.lang.JInteger(apdat_.garage_.IndexOf(list[j])));
				// `page_` is set to the position of the building's current car. In the example
				// above, if that car is C, `page_` is 1. If the car is not listed, `page_` keeps
				// its previous value.
				if( building_.car_ == list[j] )
				{
					page_ = vector.Size() - 1;
				}
			}
            list1_ = apdat_.IntegerVectorToIntAry(vector);
		}
		
		private void TYPE_RECEIVED_MARKET_Init()
		{
			// Does nothing when `data_` is already set.
			if( data_ != null )
			{
				return;
			}
			// Removes the first comma-separated entry equal to the gift's text and sets `mode_` to
			// 1 on a match. For example, "3,7,9" with gift 7 becomes "3,9".
			if( applyTask_.IsGift() && apdat_.save_.strs[2].Length > 0 )
			{
				List<string> list = new List<string>(apdat_.save_.strs[2].Split(',') );
				string value = applyTask_.gift_.ToString();
				for( int i = 0; i < list.Count; i++ )
				{
					if( list[ i ] == value)
					{
						mode_ = 1;
						list.RemoveAt(i);
						break;
					}
				}
				// The saved string is rebuilt from the remaining entries, joined by commas. If
				// nothing matched, the same entries are written back in the same order.
				apdat_.save_.strs[2] = string.Empty;
				for( int j = 0; j < list.Count; j++ )
				{
					if( j != 0 )
					{
						apdat_.save_.strs[2] += ",";
					}
					apdat_.save_.strs[2] += list[j];
				}
			}
		}
		
		public override void Draw(Graphics g)
		{
			base.Draw(g);			
			int x = x_;
			int y = y_;
			// Lottery and share types draw without the surrounding window. `flag` also decides
			// whether `EndWindow` runs in the outer `finally`.
			bool flag = type_ != TYPE_LOTTERY && type_ != TYPE_SHARE;
			try {
				if( flag )
				{
					view_.BeginWindow(g);
				}
				FormBase formBase = formMan_.GetForm(0);
				int id = formBase.GetId();
				// When the form at index 0 has id 2 or 3 and this is a menu, no centring offset is
				// added.
				if( (id == 2 || id == 3) && IsMenu() )
				{
				}
				else
				{
					// Centres a 240×240 layout. With a game width of 320, x grows by 40. Lottery,
					// type 110 and share keep the raw `x_` and `y_`.
					if( type_ != TYPE_LOTTERY && type_ != 110 && type_ != TYPE_SHARE )
					{
						if( type_ == TYPE_BUILD )
						{
							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;
						}
						else if( type_ == TYPE_LOGIN_NEWS )
						{
							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;
							if( data_ != null )
							{
								// When `data_` is set, login news is lifted by `40 - (height -
								// 280) / 2` passed through `ClampMin` with 0. A height of 320
								// lifts it 20 px.
								y -= AppData.ClampMin(40 - (view_.GetGameHeight() - 280) / 2, 0);
							}
						}
						else
						{
							x += (view_.GetGameWidth() - 240) / 2;
							y += (view_.GetGameHeight() - 240) / 2;
						}
					}				
				}

				if( popupPanel_ != null )
				{
					// Leaves 19 px so the content clears the popup panel drawn at the bottom.
					y -= 19;
				}
				if( IsMenu() )
				{
					// Menus other than type 5 draw the shop panel beneath their own content.
					if( type_ != 5 )
					{
						apdat_.frmGame_.shopPanel_.Draw( g );
						if( type_ == 2 )
						{
							int[] sprite = apdat_.resGame_.seb[2].GetSprite(0, 0);
							// The reveal width grows with `frame_`. For a sprite width of 90,
							// frame 1 clips to 30 and frame 3 shows the full width. Nothing is
							// drawn at frame 0.
							int clipWidth = frame_ * sprite[4] / 3;
							int clipHeight = sprite[5] * 2;
							if( clipWidth > 0 && clipHeight > 0 )
							{
								int clipX = sprite[6];
								int clipY = GameForm.VIEW_Y + sprite[7];
								int maxHeight = GameForm.VIEW_Y + GameForm.VIEW_H - 20;
								// The clip height is doubled from the sprite value and then capped
								// at the view bottom minus 20.
								if( maxHeight < clipHeight )
								{
									clipHeight = maxHeight;
								}
								Seb.SetClip(clipX, clipY, clipWidth, clipHeight);
								// The current origin is subtracted so the sprite lands at absolute
								// sprite coordinates inside the clip.
								apdat_.resGame_.seb[2].Draw(g, sprite[6] - g.GetOriginX(), GameForm.VIEW_Y + sprite[7] - g.GetOriginY(), apdat_.resGame_.img, -1);
								Seb.ClearClip();
							}
						}
						// Factory info and the game's popup panel are drawn only when this form is
						// the top form.
						if( apdat_.IsTopForm(this) )
						{
							apdat_.frmGame_.DrawFactoryInfo(g, true);
							apdat_.frmGame_.popupPanel_.Draw(g);
						}
					}
				}

				// `_draw` works in coordinates relative to the centred origin. The `finally`
				// restores the origin even if drawing throws.
				g.PushOrigin( x, y, false );
				try
				{
					_draw(g);
				}
				finally
				{
					g.PopOrigin();
					// The popup is drawn after the origin is popped, so it uses screen
					// coordinates: its bottom sits 3 px above the game bottom, and touch id 3
					// covers the bottom 40 px across the full width.
					if( popupPanel_ != null && Active() )
					{
						popupPanel_.SetBottom(view_.GetGameHeight() - 3);
						popupPanel_.Draw(g);
						surface.GameView.AddTouch(g, 3, 0, view_.GetGameHeight() - 40, view_.GetGameWidth(), 40, 0, TouchOption.Create(2).Keys(4194304));
					}
				}
			}
			finally
			{
				if( flag )
				{
					// Pairs with `BeginWindow` above, so the window is closed whenever it was
					// opened, even on an exception.
					view_.EndWindow();
				}
			}
		}
    }
}
