/*
 * Per-frame Update handlers for the menu-type SubForms: system, grand prix, office, race and main
 * menu. Each one polls FrameMenu, which returns null while nothing is chosen and otherwise a pair
 * {index, newIndex}. The index picks the action: pushing another SubForm, opening a browser page,
 * or calling into the game or race form. Most branches then close every menu form through
 * RemoveAllMenuForms. Confirmation dialogs are kept in dialog_, and a later update reads
 * dialog_.result_ and clears dialog_ before polling the menu again, so each answer is handled
 * once.
 */
using kairo.unity.form;
using System;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.util;
using main;
using data;
using kairo.common.cfg;
using game;
using game.factory;

namespace form
{
	public partial class SubForm
	{
		// TYPE_SYSTEM_MENU 用 Update
		bool TYPE_SYSTEM_MENU_Update()
		{
			if(dialog_!=null){
				// Result 0 is the first button. For the quit dialog created below, it removes
				// every form.
				if(dialog_.result_==0){
					// The designer-select dialog reuses this path, but it opens the site instead
					// of quitting.
					if(dialog_.dialogId_==TYPE_DESIGNER_SELECT){
						dialog_=null;
						Canvas.OpenBrowser(Config.URL_SITE);
					}else{
						return formMan_.RemoveAllForms();
					}
				}
				// Any other answer just discards the dialog and falls through to menu polling in
				// the same frame.
				dialog_=null;
			}

			int[] result=FrameMenu();
			if(result!=null){
				int index=result[0];
				int newIndex=result[1];
				if(index==1){
					Push(new SubForm(11));
				}else if(index==2){
					Push(new SubForm(9));
				}else if(index==3){
					// The help URL is built from platform and language. For example, platform 2
					// with "zh-CN" becomes "zh-cn", which gives
					// ".../android/en/howto/howto_gm"+PID+"_sc.html".
					string URL="http://howto.example/";
					if(AppData.GetPlatform()==2){
						URL+="android";
					}else{
						URL+="iphone";
					}
					string lang=Language.GetLanguageCode().ToLower();
					if(lang==null || lang.Length<=0 || lang.StartsWith("ja")){
						URL+="/howto/howto_gm"+Config.PID;
					}else{
						URL+="/en/howto/howto_gm"+Config.PID;
						// "zh-cn" must be tested before the broader "zh", or Simplified Chinese
						// would get the "_tc" page.
						if(lang.StartsWith("zh-cn")){
							URL+="_sc";
						}else if(lang.StartsWith("zh")){
							URL+="_tc";
						}else if(lang.StartsWith("ko")){
							URL+="_kr";
						}else{
							URL+="_en";
						}
					}
					Canvas.OpenBrowser(URL+".html");
				}else if(index==5){
					// The dialog is kept in dialog_ so that its answer is handled at the top of a
					// later update.
					dialog_=MakeDialog(LT("ゲームを終了します"),BUTTONSTR_HAI_IIE,1);
					return Push(dialog_);
				}else if(index==9){
					return formMan_.ChangeCurrentForm(apdat_.frmTitle_,false);
				}else if(index==30){
					Push(system.friend.ui.FriendData.GetInstance().GetCurrentForm());
				}else if(index==33){
					Push(new SpForm());
				}else if(index==34){
					Canvas.OpenBrowser("https://twitter.com/example_account");
					apdat_.SaveGame();
				}
				// Every chosen index ends here unless it returned earlier, including indices with
				// no branch, so the whole menu stack closes.
				return apdat_.RemoveAllMenuForms();
			}else if(apdat_.IsPushSoftLabel(11)){
				Canvas.OpenBrowser(Config.URL_SITE);
				return true;
			}
			return true;
		}
		
		// TYPE_GRANDPRIX_MENU 用 Update
		bool TYPE_GRANDPRIX_MENU_Update()
		{
			int[] result=FrameMenu();
			if(result!=null){
				int index=result[0];
				int newIndex=result[1];
				if(index==14){
					apdat_.frmGame_.ProgramMode();
				}else if(index==15){
					SubForm form=new SubForm(21);
					Push(form);
				}
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		
		// TYPE_OFFICE_MENU 用 Update
		bool TYPE_OFFICE_MENU_Update()
		{
			int[] result=FrameMenu();
			if(result!=null){
				int index=result[0];
				int newIndex=result[1];
				// The new form's arg1_ is set before Push, so the form already has it when it is
				// pushed.
				if(index==19){
					SubForm form=new SubForm(TYPE_MEMBERLIST);
					form.arg1_=-1;
					Push(form);
				}else if(index==29){
					SubForm form=new SubForm(TYPE_BUILD_LIST);
					Push(form);
				}else if(index==22){
					Push(new SubForm( 22 ));
				}else if(index==28){
					Push(new SubForm( 107 ));
				}else if(index==31){
					Push(new SubForm( TYPE_FRIENDAUB_EDIT ));
				}else if(index==4){
					Push(new SubForm(14));
				}
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
		
		// TYPE_RACE_MENU 用 Update
		bool TYPE_RACE_MENU_Update()
		{
			// The forfeit confirmation is the only dialog this handler stores. Accepting it ends
			// the race via Goal(true) and pops this menu.
			if(dialog_!=null){
				if(dialog_.result_==0){
					apdat_.frmRace_.Goal(true);
					return Pop();
				}
				dialog_=null;
			}
			int[] result=FrameMenu();
			if(result!=null){
				int index=result[0];
				int newIndex=result[1];
				if(index==2){
					Push(new SubForm(9));
				}else if(index==3){
					// Unlike the system menu, this help link has no language suffix.
					Canvas.OpenBrowser("http://howto.example/"+(AppData.GetPlatform()==2?"android":"iphone")+"/howto/howto_gm"+Config.PID+".html");
				}else if(index==21){
					dialog_=MakeDialog(LT("レースを棄権します"),BUTTONSTR_HAI_IIE, 1);
					return Push(dialog_);
				}else if(index==32){
					// newIndex 0 on the fast-forward item shows a message and leaves skip mode
					// off.
					if(newIndex==0){
						return Push(LT("優勝済みのレースだけ\n早送り出来ます"));
					}
					apdat_.frmRace_.SetSkipMode(true);
				}
				return apdat_.RemoveAllMenuForms();
			}else if(canvas_.CheckKeyPulse(1)){
				return Push(new DebugForm());
			}
			return true;
		}

		// TYPE_MAIN_MENU 用 Update
		bool TYPE_MAIN_MENU_Update()
		{
			if(dialog_!=null){
				// The result is copied before dialog_ is cleared. Only -1 closes the menus; any
				// other value continues to menu polling.
				int size=dialog_.result_;
				dialog_=null;
				if(size==-1){
					return apdat_.RemoveAllMenuForms();
				}
			}
			
			int[] result=FrameMenu();
			if(result!=null){
				int index=result[0];
				int newIndex=result[1];
				if(index==26){
					Push(new SubForm(TYPE_BUILD));
				}else if(index==14){
					return Pop();
				}else if(index==15){
					SubForm form=new SubForm(21);
					Push(form);
				}else if(index==11){
					// Submenus open beside the selected row and return without RemoveAllMenuForms,
					// so this menu stays underneath. For example, select_ 2 places the submenu at
					// y_+56.
					return Push(new SubForm(6,x_+TYPE_DUMMY2,y_+28*select_));
				}else if(index==16){
					if(newIndex==0){
						return Push(MakeDialog(LT("開催予定のレースが\nありません")));
					}
					// Garage checks only happen when no entry has any entryCount_. An empty garage
					// runs event 221 and closes the menus. Cars with none in state 0 run event 222
					// and keep the menu.
					int value=0;
					for(int i=0;i<apdat_.entryData_.Length;i++){
						if(apdat_.entryData_[i]!=null){
							value+=apdat_.entryData_[i].entryCount_;
						}
					}
					if(value==0){
						int num=0;
						int num2=0;
						for(int j=0;j<apdat_.garage_.Count;j++){
							if(apdat_.garage_[j].state_==0){
								num2++;
							}
							num++;
						}
						if(num==0){
							apdat_.ExecEvent(221);
							return apdat_.RemoveAllMenuForms();
						}
						if(num2==0){
							apdat_.ExecEvent(222);
							return true;
						}
					}
					// Save slot 22 equal to -1 shows the entry list; any other value goes straight
					// to ProgramMode.
					if(apdat_.save_.ints[22]==-1){
						Push(new SubForm(TYPE_ENTRY_LIST));
					}else{
						apdat_.frmGame_.ProgramMode();
					}
				}else if(index==10){
					if(newIndex==0){
						return Push(MakeDialog(LT("研究出来る物がありません")));
					}
					SubForm form=new SubForm(29);
					Push(form);
				}else if(index==17){
					SubForm form=new SubForm(TYPE_GARAGE_LIST);
					Push(form);
				}else if(index==18){
					return Push(new SubForm(TYPE_TALENT_MENU,x_+TYPE_DUMMY2,y_+28*select_));
				}else if(index==0){
					return Push(new SubForm(4,x_+TYPE_DUMMY2,y_+28*select_));
				}
				return apdat_.RemoveAllMenuForms();
			}else if(apdat_.IsPushSoftLabel(7)){
				Push(new SubForm(11));
				return apdat_.RemoveAllMenuForms();
			}
			return true;
		}
	}
}
