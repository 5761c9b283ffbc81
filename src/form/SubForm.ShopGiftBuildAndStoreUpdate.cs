/*
 * Runs the per-frame update for several SubForm modes: friend invitation, the car shop (which also
 * serves as the pawn shop), gift receipt, facility building and the storage list. Each handler
 * reads input from canvas_ and the soft labels. It opens child forms by storing them in dialog_
 * and pushing them; on a later call, while dialog_ is still set, it reads the child's type_,
 * result_ or page_, updates its own lists and clears dialog_. The lists shown to the player live
 * in dataTable_, one DataTable per page, and page_, select_ and scrollValue_ track the current
 * view. The shop handler delays list filtering through switch1_, so entries are filtered again
 * after each purchase or sale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using UnityEngine;
using data;
using game;
using game.ui;
using game.map;
using main;
using system;
using system.panel;
using java.lang;
using java.util;
using java.io;
using kfw=kairo.common;
using cfg=kairo.common.cfg;
using surface;
using kairo.unity.graph;

namespace form
{
    /// <summary>
    /// 子フォーム
    /// </summary>
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// 友達紹介
        /// </summary>
        private bool TYPE_FRIEND_INVITE_Update()
        {
            // A non-null dialog_ means a child form pushed earlier has come back. If it was the
            // gift dialog, save slot TYPE_MEMBER_MENU is set to 1 and saved, which stops the bonus
            // gift below from being offered again.
            if (dialog_ != null)
            {
                if (dialog_.type_ == TYPE_GIFT)
                {
                    apdat_.save_.ints[TYPE_MEMBER_MENU] = 1;
                    apdat_.AutoSave();
                }
                dialog_ = null;
            }
            // value1_ delays the mail by one call. Enter runs event 276 and sets value1_ to 1, and
            // the mailer is launched on the next update, after the event has been started.
            if (value1_ == 1)
            {
                value1_ = 0;
                // The invite link is the app's store page for the current package, with a referrer
                // parameter carrying the player's friend id, written URL-encoded as
                // friend_invitation%3D followed by the id.
                string text = "https://play.google.com/store/apps/details?id=" + kairo.unity.ui.IApplication.GetCurrentApp().GetPackageName() + "&referrer=friend_invitation%3D" + kairo.unity.system.KairoBase.GetInstance().GetFriendId();
                string subject;
                string content;
                subject = MyFormBase.LT("フレンド紹介 パドックGP2");
                // The body comes from the LT text lookup with the link passed as its argument. The
                // subject and body then go to the native mailer.
                content = MyFormBase.LT("", text);
                kairo.unity.native.AppPlugin.LaunchMailer(subject, content);
                // Save slot 8 receives the current character's id before each event call in this
                // handler, so the event runs with that id in place.
                apdat_.save_.ints[8] = chara_.id_;
                apdat_.ExecEvent(275);
                // The bonus gift dialog is offered only while the TYPE_MEMBER_MENU save slot is
                // still 0. When the dialog returns, the block at the top sets that slot to 1.
                if (apdat_.save_.ints[TYPE_MEMBER_MENU] == 0)
                {
                    dialog_ = new SubForm(TYPE_GIFT);
                    // The gift shows item 2 from itemData_ with the friend invite bonus as its
                    // option. TYPE_GIFT_Update reads opt_[0], when present, as the count to add to
                    // stock.
                    dialog_.data_ = new DataPack(apdat_.itemData_[2]).SetOption(apdat_.GetFriendInviteBonus());
                    dialog_.chara_ = chara_;
                    return this.Push(dialog_);
                }
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                apdat_.ExecEvent(276);
                value1_ = 1;
            }
            else
            {
                // Soft label 3 closes the form. KEY_EXT2 runs event 274 instead, again with the
                // character id in slot 8.
                if (apdat_.IsPushSoftLabel(3))
                {
                    return this.Pop();
                }
                if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2))
                {
                    apdat_.save_.ints[8] = chara_.id_;
                    apdat_.ExecEvent(274);
                }
            }
            return true;
        }

        /// <summary>
        /// カーショップ
        /// </summary>
        private bool TYPE_CAR_SHOP_Update()
        {
            // The current character's id sits in save slot 8 on every frame, before any shop event
            // is run below.
            apdat_.save_.ints[8] = chara_.id_;
            // frame2_ is a short counter set to 1 when a page is chosen by swipe. It steps 2, 3
            // and 4, wraps to 0 on the next step, and then stays at 0 until the next swipe.
            if (frame2_ > 0)
            {
                frame2_ = (frame2_ + 1) % 5;
            }
            // A swipe choice sets page_ directly, and CancelDecide clears it so the same choice is
            // not applied again next frame. Here select_ and scrollValue_ are kept; they are
            // clamped on the next refilter.
            if (swipeBox_.GetDecide() != -1)
            {
                page_ = swipeBox_.GetDecide();
                frame2_ = 1;
                swipeBox_.CancelDecide();
            }
            // A returned pawn shop form runs event list5_[4] again when it is set. A child of type
            // 1 with result 0 triggers ShopProcess(false) and ends this frame early, and any other
            // child is simply cleared.
            if (dialog_ != null)
            {
                if (dialog_.type_ == TYPE_PAWN_SHOP)
                {
                    if (list5_[4] != -1)
                    {
                        apdat_.ExecEvent(list5_[4]);
                    }
                }
                else if (dialog_.type_ == 1 && dialog_.result_ == 0)
                {
                    ShopProcess(false);
                    dialog_ = null;
                    return true;
                }
                dialog_ = null;
            }
            // The loop makes at most two passes. When switch1_ is set, the pass refilters the
            // lists and breaks. Otherwise pass 0 handles input and pass 1 does nothing. A purchase
            // in pass 0 sets switch1_, so pass 1 of the same call filters the lists again.
            for (int i = 0; i < 2; i++)
            {
                if (switch1_)
                {
                    // While this form is not Active() the filter waits. switch1_ stays set, so the
                    // filtering happens on a later call.
                    if (!Active())
                    {
                        return true;
                    }
                    using (List<DataTable>.Enumerator enumerator = dataTable_.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            DataTable dataTable = enumerator.Current;
                            // Each list is walked backwards so that RemoveAt does not shift
                            // entries that have not been visited yet.
                            for (int j = dataTable.List.Count - 1; j >= 0; j--)
                            {
                                game.DataPack dataPack = dataTable.List[j];
                                if (dataPack.type_ == 4)
                                {
                                    ItemData itemData = dataPack.Get<ItemData>();
                                    // Outside the pawn shop, items that are not flagged shopSale_
                                    // are dropped from the list.
                                    if (type_ != TYPE_PAWN_SHOP && !itemData.shopSale_)
                                    {
                                        dataTable.List.RemoveAt(j);
                                    }
                                    else if (itemData.category_ == 6 || itemData.category_ == 7 || itemData.category_ == 15)
                                    {
                                        int num = 0;
                                        int num2 = 0;
                                        if (itemData.category_ == 6)
                                        {
                                            num = apdat_.GetFuelMax();
                                            num2 = apdat_.GetFuel();
                                        }
                                        if (itemData.category_ == 7)
                                        {
                                            num = apdat_.GetNitroMax();
                                            num2 = apdat_.GetNitro();
                                        }
                                        if (itemData.category_ == 15)
                                        {
                                            num = apdat_.GetGrainMax();
                                            num2 = apdat_.GetGrain();
                                        }
                                        int num3 = itemData.data_[0][0];
                                        int num4 = num * num3 / 100;
                                        // A zero maximum drops the item. A 100 percent refill is
                                        // kept only while the current amount is below the maximum,
                                        // and a partial refill only if it fits into the free
                                        // space. Example: with max 200, current 150 and 30
                                        // percent, num4 is 60, which is more than the free 50, so
                                        // the item is removed.
                                        if (num <= 0)
                                        {
                                            dataTable.List.RemoveAt(j);
                                        }
                                        else if (num3 == 100)
                                        {
                                            if (num <= num2)
                                            {
                                                dataTable.List.RemoveAt(j);
                                            }
                                        }
                                        else if (num4 > num - num2)
                                        {
                                            dataTable.List.RemoveAt(j);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // After filtering, select_ is clamped into the current page. An empty page
                    // gives -1 from the first clamp, and the second clamp turns it into 0.
                    select_ = main.AppData.ClampMax(select_, dataTable_[page_].List.Count - 1);
                    select_ = main.AppData.ClampMin(select_, 0);
                    ScrollUpdate(dataTable_[page_].List.Count, scrollMax_);
                    // When arg1_ is non-zero and page 0 has become empty, event list5_[2] runs if
                    // it is set and the form closes. A set list5_[5] likewise runs its event and
                    // closes the form when page 0 is empty.
                    if (arg1_ != 0 && dataTable_[0].List.Count == 0)
                    {
                        if (list5_[2] != -1)
                        {
                            apdat_.ExecEvent(list5_[2]);
                        }
                        return this.Pop();
                    }
                    if (list5_[5] != -1 && dataTable_[0].List.Count == 0)
                    {
                        apdat_.ExecEvent(list5_[5]);
                        return this.Pop();
                    }
                    // A list5_ entry of -1 means no event. Slot 4 runs after every refilter that
                    // gets this far.
                    if (list5_[4] != -1)
                    {
                        apdat_.ExecEvent(list5_[4]);
                    }
                    switch1_ = false;
                    break;
                }
                else
                {
                    if (i != 0)
                    {
                        continue;
                    }
                    // frame_ cycles from 0 to 19.
                    frame_ = (frame_ + 1) % 20;
                    int page = page_;
                    // Left and right wrap around the pages. Adding dataTable_.Count keeps the left
                    // step from going negative: with 3 pages, page 0 becomes (0 - 1 + 3) % 3 = 2.
                    if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
                    {
                        page_ = (page_ - 1 + dataTable_.Count) % dataTable_.Count;
                    }
                    else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
                    {
                        page_ = (page_ + 1 + dataTable_.Count) % dataTable_.Count;
                    }
                    // Changing the page resets the scroll and the selection to the top.
                    if (page != page_)
                    {
                        scrollValue_ = 0;
                        select_ = 0;
                    }
                    List<game.DataPack> list = dataTable_[page_].List;
                    if (list.Count > 0)
                    {
                        ScrollControl(list.Count, scrollMax_);
                        if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                        {
                            // Entries of type 6 are menu commands whose int value picks the
                            // action: 0 opens the pawn shop and 1 opens the market notes.
                            game.DataPack dataPack2 = Enumerable.ElementAt(list, select_);
                            if (dataPack2.type_ == 6 && dataPack2.Get<int>() == 0)
                            {
                                // When the store's stock is empty the pawn shop is not opened, and
                                // a message is pushed instead.
                                if (apdat_.store_.stock_.Count == 0)
                                {
                                    return this.Push(MyFormBase.LT("売れる持ち物がありません"));
                                }
                                dialog_ = new SubForm(TYPE_PAWN_SHOP);
                                dialog_.chara_ = chara_;
                                return this.Push(dialog_);
                            }
                            else if (dataPack2.type_ == 6 && dataPack2.Get<int>() == 1)
                            {
                                return this.Push(new SubForm(TYPE_MARKET_NOTES));
                            }
                            else
                            {
                                int point;
                                int medal;
                                // GetPrice returns the yen price and fills in point and medal. The
                                // buy checks below test points first, then medals, then yen, so
                                // only the first non-zero amount in that order is checked.
                                long yen = GetPrice(dataPack2, out point, out medal);
                                if (type_ == TYPE_PAWN_SHOP)
                                {
                                    // In pawn shop mode Enter sells the entry. Items with flag 512
                                    // are refused. The sell event receives the name and the
                                    // purchase price joined by a tab, and switch1_ requests a
                                    // refilter. Parts and kits go to ShopProcess(false).
                                    if (dataPack2.type_ == 4)
                                    {
                                        if (dataPack2.Get<ItemData>().Check(512L))
                                        {
                                            return this.Push(MyFormBase.LT("それは売れません"));
                                        }
                                        if (list5_[3] != -1)
                                        {
                                            apdat_.ExecEvent(list5_[3], dataPack2.GetName() + "\t" + MyFormBase.YEN(dataPack2.Get<ItemData>().GetPurchasePrice()));
                                        }
                                        ShopPurchaseGoods(dataPack2);
                                        switch1_ = true;
                                    }
                                    else if (dataPack2.type_ == 1)
                                    {
                                        ShopProcess(false);
                                    }
                                    else if (dataPack2.type_ == 9)
                                    {
                                        ShopProcess(false);
                                    }
                                }
                                else if (dataPack2.num_ != 0)
                                {
                                    // Buying proceeds only for entries whose num_ is not zero. On
                                    // a shortfall the pushed message carries 1, 2 or 0 together
                                    // with the required amount, matching points, medals and yen.
                                    if (point > 0)
                                    {
                                        if (!apdat_.CheckPoint(point))
                                        {
                                            return this.Push(MyFormBase.LT("<pic=pt>研究データが足りません"), 1, point);
                                        }
                                    }
                                    else if (medal > 0)
                                    {
                                        if (!apdat_.CheckMedal(medal))
                                        {
                                            return this.Push(MyFormBase.LT("GPメダルが足りません"), 2, medal);
                                        }
                                    }
                                    else if (yen > 0L && !apdat_.CheckMoney(yen))
                                    {
                                        return this.Push(MyFormBase.LT("お金が足りません"), 0, yen);
                                    }
                                    if (dataPack2.type_ == 4)
                                    {
                                        ItemData itemData2 = dataPack2.Get<ItemData>();
                                        // Items with a productId_ other than -1 go through
                                        // BuyBillingItem and end the frame at once. All other
                                        // items are bought through ShopBuyGoods.
                                        if (itemData2.productId_ != -1)
                                        {
                                            this.BuyBillingItem(itemData2);
                                            return true;
                                        }
                                        ShopBuyGoods(dataPack2, false);
                                        // The purchase event runs only if this form is still
                                        // Active() after ShopBuyGoods. switch1_ is set either way,
                                        // so the bought item is filtered again.
                                        if (Active() && list5_[3] != -1)
                                        {
                                            apdat_.ExecEvent(list5_[3], dataPack2.GetName());
                                        }
                                        switch1_ = true;
                                    }
                                    else if (dataPack2.type_ == 1 || dataPack2.type_ == 0)
                                    {
                                        // Entries of type 1 and type 0 go to ShopProcess(false),
                                        // and type 9 entries take the same route just below.
                                        ShopProcess(false);
                                    }
                                    else if (dataPack2.type_ == 9)
                                    {
                                        ShopProcess(false);
                                    }
                                }
                            }
                        }
                    }
                    // Leaving the shop interrupts th_ when a worker thread exists. The closing
                    // event list5_[2] runs only when arg1_ is 0 and shopBuyCount_ shows at least
                    // one purchase.
                    if (apdat_.IsPushSoftLabel(3))
                    {
                        if (th_ != null)
                        {
                            th_.Interrupt();
                        }
                        if (list5_[2] != -1 && arg1_ == 0 && shopBuyCount_ > 0)
                        {
                            apdat_.ExecEvent(list5_[2]);
                        }
                        return this.Pop();
                    }
                    // The two raw key codes open the market history form and a support page in the
                    // browser.
                    if (canvas_.CheckKeyPulse(67108864))
                    {
                        return this.Push(new SubForm(TYPE_MARKET_RIREKI));
                    }
                    else
                    {
                        if (canvas_.CheckKeyPulse(134217728))
                        {
                            string text;
                            // The support address is built from a debug or release base, a
                            // platform segment (platform 3 gives iphone, any other value android),
                            // an /en segment when not in Japanese mode, and a FAQ page named after
                            // Config.PID with a billing anchor.
                            text = (kairo.common.cfg.Config.DEBUG ? "http://test.support.example/" : "http://support.example/");
                            if (main.AppData.GetPlatform() == 3)
                            {
                                text += "iphone";
                            }
                            else
                            {
                                text += "android";
                            }
                            if (!Jp())
                            {
                                text += "/en";
                            }
                            text += "/faq";
                            text = text + "/faq_gm" + kairo.common.cfg.Config.PID + ".html#billing";
                            kairo.unity.ui.Canvas.OpenBrowser(text);
                        }
                        else
                        {
                            // TYPE_ENTRY_RACE is used here as a soft label id and opens the market
                            // notes.
                            if (apdat_.IsPushSoftLabel(SubForm.TYPE_ENTRY_RACE))
                            {
                                return this.Push(new SubForm(TYPE_MARKET_NOTES));
                            }
                            // Soft label 21 asks for a shop code. The soft labels are blanked,
                            // password_ is reset and an input panel is shown. Its callback stores
                            // the entry and calls ThreadStart(1) only for a non-empty string.
                            if (this.apdat_.IsPushSoftLabel(21))
                            {
                                base.SetSoftLabel(string.Empty, string.Empty, null, null);
                                canvas_.UpdateSoftLabel();
                                password_ = null;
                                InputPanel inputPanel;
                                inputPanel = new InputPanel(system.KairoText.LT("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, system.KairoText.LT("ｼｮｯﾌﾟｺｰﾄﾞ"));
                                inputPanel.Show(canvas_, delegate(string password)
                                {
                                    this.password_ = password;
                                    if (this.password_ != null && this.password_.Length > 0)
                                    {
                                        this.ThreadStart(1);
                                    }
                                });
                                return true;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 近道ファイルなどのギフト表示
        /// </summary>
        private bool TYPE_GIFT_Update()
        {
            // With debug commands on, holding key state 64 jumps frame_ to 17 and also counts as
            // confirming.
            if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
            // Input is read only once frame_ reaches 17. Before that the handler just returns
            // true.
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    // Only the listed gift types hand over their contents. Any other type simply
                    // closes on confirm.
                    if (type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT)
                    {
                        Store store = Store.GetInstance();
                        int num = 1;
                        // A match gift grants every DataPack in ary1_, while the other types grant
                        // only data_.
                        if (type_ == TYPE_MATCH_GIFT)
                        {
                            num = ary1_.Size();
                        }
                        for (int i = 0; i < num; i++)
                        {
                            DataPack dataPack = data_;
                            if (type_ == TYPE_MATCH_GIFT)
                            {
                                dataPack = (DataPack)ary1_.ElementAt(i);
                            }
                            if (dataPack.type_ == 4)
                            {
                                ItemData itemData = dataPack.Get<ItemData>();
                                int num2 = 1;
                                // opt_[0], when it is present, is the count to grant. Without an
                                // option the count is 1.
                                if (dataPack.opt_ != null && 0 < dataPack.opt_.Length)
                                {
                                    num2 = dataPack.opt_[0];
                                }
                                // A category 12 item points to a chip model through
                                // execsScript_[0][1]. That model gets num2 stock entries, and a
                                // model still in state 0 is moved to state 1.
                                if (itemData.category_ == 12)
                                {
                                    ChipModel chipModel = apdat_.chipModels_[itemData.execsScript_[0][1]];
                                    for (int j = 0; j < num2; j++)
                                    {
                                        chipModel.PushStock(j, 0L, string.Empty);
                                    }
                                    if (chipModel.state_ == 0)
                                    {
                                        chipModel.ChangeState(1);
                                    }
                                }
                                else if (itemData.category_ == 1)
                                {
                                    // A category 1 item is marked as found and not added to stock.
                                    // All other categories run their scripts, if they have any,
                                    // and then add num2 to stock.
                                    itemData.Find(true);
                                }
                                else
                                {
                                    if (itemData.execsScript_.Length > 0)
                                    {
                                        apdat_.ExecuteScript(itemData.execsScript_);
                                    }
                                    itemData.AddStock(num2);
                                }
                            }
                            else if (dataPack.type_ == 1)
                            {
                                // Parts and car kits are added to the Store singleton rather than
                                // to item stock.
                                Parts parts = dataPack.Get<Parts>();
                                store.Add(parts);
                            }
                            else if (dataPack.type_ == 9)
                            {
                                CarKit carKit = dataPack.Get<CarKit>();
                                store.Add(carKit);
                            }
                        }
                    }
                    // The form closes on confirm whether or not anything was granted.
                    return this.Pop();
                }
            }
            return true;
        }

        /// <summary>
        /// 施設建築
        /// </summary>
        private bool TYPE_BUILD_Update()
        {
            // The forms behind this one are drawn each frame, before any input is read.
            formMan_.DrawAllForms();
            // Keys other than soft label 3 are ignored until frame_ reaches 3.
            if (frame_ >= 3)
            {
                // num is the last index of a two-column grid. It is at least 5, raised to the list
                // length minus 1, and made odd so the last row has both columns. Example: 9
                // entries give 8, which becomes 9; 6 entries leave it at 5.
                int num = 5;
                if (buildList_[buildCategory_].Length - 1 > num)
                {
                    num = buildList_[buildCategory_].Length - 1;
                }
                if (num % 2 == 0)
                {
                    num++;
                }
                int buildCategory = buildCategory_;
                int num2 = select_;
                int num3 = 0;
                // Up and Down move by 2 to stay in the same column. Past either end they wrap, and
                // the parity check keeps the column. Example with num 7: Up from 0 goes to 7,
                // whose parity differs, so it becomes 6. Down from 7 goes to 0 and then to 1.
                if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP))
                {
                    if (select_ - 2 >= 0)
                    {
                        select_ -= 2;
                    }
                    else
                    {
                        int num4 = select_ % 2;
                        select_ = num;
                        if (select_ % 2 != num4)
                        {
                            select_ = main.AppData.ClampMin(select_ - 1, 0);
                        }
                    }
                }
                if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN))
                {
                    if (select_ + 2 <= num)
                    {
                        select_ += 2;
                    }
                    else
                    {
                        int num5 = select_ % 2;
                        select_ = 0;
                        if (select_ % 2 != num5)
                        {
                            select_ = main.AppData.ClampMax(select_ + 1, num);
                        }
                    }
                }
                // Left from the left column, or Right from the right column, sets num3 to change
                // category instead of moving the selection.
                if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
                {
                    if (select_ % 2 == 1)
                    {
                        select_--;
                    }
                    else
                    {
                        num3 = -1;
                    }
                }
                if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
                {
                    if (select_ % 2 == 0)
                    {
                        select_++;
                    }
                    else
                    {
                        num3 = 1;
                    }
                }
                if (num3 != 0)
                {
                    // Categories cycle through three values, with +3 keeping the result
                    // non-negative. A change resets the scroll, and moving left lands on index 1,
                    // the right column.
                    buildCategory_ = (buildCategory_ + num3 + 3) % 3;
                    scrollValue_ = 0;
                    select_ = 0;
                    if (num3 == -1)
                    {
                        select_++;
                    }
                }
                // SetSoftLabel is called only when the category or the selection changed this
                // frame.
                if (buildCategory != buildCategory_ || num2 != select_)
                {
                    SetSoftLabel();
                }
                // Scrolling counts rows with three visible. The row num6 = select_ / 2 is kept
                // between scrollValue_ and scrollValue_ + 2.
                int num6 = select_ / 2;
                if (num6 >= scrollValue_ + 3)
                {
                    scrollValue_ = num6 - 2;
                }
                if (num6 < scrollValue_)
                {
                    scrollValue_ = num6;
                }
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    // Grid indices up to num can go past the list, and Enter does nothing on those
                    // padding cells. array[0] of -1 enters destruct mode and -2 enters replace
                    // mode. Otherwise array[1] is the chip model to build.
                    if (select_ < buildList_[buildCategory_].Length)
                    {
                        int[] array = buildList_[buildCategory_][select_];
                        if (array[0] == -1)
                        {
                            if (apdat_.frmGame_.DestructMode(true))
                            {
                                return this.formMan_.ChangeCurrentForm(apdat_.frmGame_);
                            }
                        }
                        else if (array[0] == -2)
                        {
                            if (apdat_.frmGame_.ReplaceMode(null))
                            {
                                return this.formMan_.ChangeCurrentForm(apdat_.frmGame_);
                            }
                        }
                        else
                        {
                            ChipModel chipModel = apdat_.chipModels_[array[1]];
                            int buildCost = chipModel.buildCost_;
                            // Models with flag 64 need stock to be built. When none is left, the
                            // message depends on whether any building of that model exists in
                            // modelBuildings_.
                            if (chipModel.Check(64L) && chipModel.GetStockNum() <= 0)
                            {
                                if (apdat_.mapFactory_.modelBuildings_[chipModel.id_].Count == 0)
                                {
                                    return this.Push(MakeDialog(MyFormBase.LT("その施設は持っていません")));
                                }
                                return this.Push(MakeDialog(MyFormBase.LT("在庫がありません<br>既存の施設を撤去してください")));
                            }
                            else
                            {
                                // The checks run in this order: money against buildCost_, then
                                // idle carpenters, which matter only when the build time is above
                                // zero. The busy message shows the name of chip model 246.
                                if (!apdat_.CheckMoney(buildCost))
                                {
                                    return this.Push(MyFormBase.LT("資金が足りません"), 0, buildCost);
                                }
                                if (apdat_.GetIdleCarpenters() <= 0 && chipModel.GetBuildTime() > 0L)
                                {
                                    return this.Push(MyFormBase.LT("全ての<co=60,100,200><0></co>が作業中です", apdat_.chipModels_[246].name_));
                                }
                                // When BuildMode succeeds, control passes to the game form. Event
                                // 321 or 322 runs once each, depending on whether the game form's
                                // state_ is 6 or 7. Otherwise DecideBuild handles the model here.
                                if (apdat_.frmGame_.BuildMode(array[1], true))
                                {
                                    apdat_.frmGame_.buildEffectWait_ = 0;
                                    this.formMan_.ChangeCurrentForm(apdat_.frmGame_);
                                    if (apdat_.frmGame_.state_ == 6 && !apdat_.CheckAlreadyEvent(321))
                                    {
                                        apdat_.ExecEvent(321, chipModel.name_);
                                    }
                                    else if (apdat_.frmGame_.state_ == 7 && !apdat_.CheckAlreadyEvent(322))
                                    {
                                        apdat_.ExecEvent(322, chipModel.name_);
                                    }
                                    return true;
                                }
                                else
                                {
                                    this.DecideBuild(chipModel);
                                    return true;
                                }
                            }
                        }
                    }
                }
                else if (apdat_.IsPushSoftLabel(14))
                {
                    // Soft label 14 opens the build info form. It collects the chip id of every
                    // entry that has a second element, and page becomes the position of the
                    // current selection among them.
                    List<int> list = new List<int>();
                    int page = 0;
                    for (int k = 0; k < buildList_[buildCategory_].Length; k++)
                    {
                        if (buildList_[buildCategory_][k].Length > 1)
                        {
                            list.Add(buildList_[buildCategory_][k][1]);
                            if (k == select_)
                            {
                                page = list.Count - 1;
                            }
                        }
                    }
                    SubForm subForm = new SubForm(TYPE_BUILD_INFO);
                    subForm.list1_ = list.ToArray();
                    subForm.page_ = page;
                    subForm.chipModel_ = apdat_.chipModels_[buildList_[buildCategory_][select_][1]];
                    return this.Push(subForm);
                }
            }
            // Soft label 3 closes the form even before frame_ reaches 3.
            if (apdat_.IsPushSoftLabel(3))
            {
                return this.Pop();
            }
            return true;
        }

        /// <summary>
        /// 倉庫
        /// </summary>
        private bool TYPE_STORE_Update()
        {
            // A returned evolution window copies its page_ into select_ and closes this form with
            // 1 when its result is 1. The tool, parts info and race list children close this form
            // with their result_ when it is not -1.
            if (this.dialog_ != null)
            {
                if (this.dialog_.type_ == TYPE_USE_TOOL_CHARA || this.dialog_.type_ == TYPE_USE_TOOL || this.dialog_.type_ == TYPE_EVOLUTION_WINDOW || this.dialog_.type_ == TYPE_PARTS_INFO || this.dialog_.type_ == TYPE_LVUP_RACE_LIST)
                {
                    if (this.dialog_.type_ == TYPE_EVOLUTION_WINDOW)
                    {
                        this.select_ = this.dialog_.page_;
                        if (this.dialog_.result_ == 1)
                        {
                            return this.Pop(1);
                        }
                    }
                    else if (this.dialog_.result_ != -1)
                    {
                        return this.Pop(this.dialog_.result_);
                    }
                    // The num_ of every item entry is reloaded from GetStock(), so the counts
                    // match the stock after the child form.
                    using (List<DataTable>.Enumerator enumerator = this.dataTable_.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            DataTable current = enumerator.Current;
                            for (int i = current.List.Count - 1; i >= 0; i--)
                            {
                                if (current.List[i].type_ == 4)
                                {
                                    current.List[i].num_ = current.List[i].Get<ItemData>().GetStock();
                                }
                            }
                        }
                    }
                    // After TYPE_USE_TOOL, ResetStoreWindow builds fresh tables. The old tables
                    // are put back, and each is merged with the new table that has the same Id; an
                    // old table with no match passes null to Merge.
                    if (this.dialog_.type_ == TYPE_USE_TOOL)
                    {
                        List<DataTable> list = this.dataTable_;
                        this.ResetStoreWindow();
                        List<DataTable> list2 = this.dataTable_;
                        this.dataTable_ = list;
                        for (int j = 0; j < this.dataTable_.Count; j++)
                        {
                            DataTable dataTable = null;
                            foreach (DataTable current2 in list2)
                            {
                                if (current2.Id == this.dataTable_[j].Id)
                                {
                                    dataTable = current2;
                                    break;
                                }
                            }
                            this.dataTable_[j].Merge(dataTable);
                        }
                    }
                    // After parts info, every part on page 0 that is no longer in the store stock
                    // or fitted to a garage car is removed from each table. Only the first match
                    // in each table is removed.
                    if (this.dialog_.type_ == TYPE_PARTS_INFO)
                    {
                        if (this.dialog_.result_ != -1)
                        {
                            return this.Pop(this.dialog_.result_);
                        }
                        List<Parts> list3 = new List<Parts>();
                        foreach (DataPack current3 in this.store_.stock_)
                        {
                            if (current3 != null && current3.type_ == 1)
                            {
                                list3.Add(current3.Get<Parts>());
                            }
                        }
                        foreach (Car current4 in this.apdat_.garage_)
                        {
                            Parts[] parts_ = current4.parts_;
                            for (int k = 0; k < parts_.Length; k++)
                            {
                                Parts parts = parts_[k];
                                if (parts != null)
                                {
                                    list3.Add(parts);
                                }
                            }
                        }
                        for (int l = this.dataTable_[0].List.Count - 1; l >= 0; l--)
                        {
                            Parts parts2 = this.dataTable_[0].List[l].Get<Parts>();
                            if (parts2 != null)
                            {
                                bool flag = !list3.Contains(parts2);
                                if (flag)
                                {
                                    for (int m = 0; m < this.dataTable_.Count; m++)
                                    {
                                        for (int n = this.dataTable_[m].List.Count - 1; n >= 0; n--)
                                        {
                                            if (this.dataTable_[m].List[n].Get<Parts>() == parts2)
                                            {
                                                this.dataTable_[m].List.RemoveAt(n);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When the child's page_ indexes its parts list, select_ moves to that
                        // part's row on the current page.
                        if (0 <= this.dialog_.page_ && this.dialog_.page_ < this.dialog_.ary1_.Size())
                        {
                            Parts parts3 = (Parts)this.dialog_.ary1_.ElementAt(this.dialog_.page_);
                            for (int num = 0; num < this.dataTable_[this.page_].List.Count; num++)
                            {
                                if (this.dataTable_[this.page_].List[num] != null && parts3 == this.dataTable_[this.page_].List[num].Get<Parts>())
                                {
                                    this.select_ = num;
                                    break;
                                }
                            }
                        }
                    }
                    // select_ is clamped into the current page, and the scroll is recalculated
                    // with 6 as the scroll maximum.
                    this.select_ = main.AppData.ClampMax(this.select_, this.dataTable_[this.page_].List.Count - 1);
                    this.select_ = main.AppData.ClampMin(this.select_, 0);
                    this.ScrollUpdate(this.dataTable_[this.page_].List.Count, 6);
                    // A character chosen in the tool-on-character child becomes the current
                    // chara_.
                    if (this.dialog_.type_ == TYPE_USE_TOOL_CHARA)
                    {
                        this.chara_ = this.dialog_.chara_;
                    }
                    this.dialog_ = null;
                }
            }
            // frame2_ steps from 1 to 4 after a swipe and returns to 0, the same way as in the
            // shop.
            if (this.frame2_ > 0)
            {
                this.frame2_ = (this.frame2_ + 1) % 5;
            }
            this.frame_++;
            // swipeBox_ may be null here. A swipe selects the page, resets scroll and selection,
            // and clears the map markers.
            if (this.swipeBox_ != null && this.swipeBox_.GetDecide() != -1)
            {
                this.page_ = this.swipeBox_.GetDecide();
                this.frame2_ = 1;
                this.scrollValue_ = 0;
                this.select_ = 0;
                this.swipeBox_.CancelDecide();
                GameView.ClearMarker();
            }
            List<game.DataPack> list4 = this.dataTable_[this.page_].List;
            game.DataPack dataPack = null;
            // dataPack stays null when select_ is outside the page, for example on an empty page.
            // In that case the Enter and EXT2 actions below do nothing.
            if (0 <= this.select_ && this.select_ < list4.Count)
            {
                dataPack = list4[this.select_];
            }
            this.ScrollControl(this.dataTable_[this.page_].List.Count, 6);
            if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER) && dataPack != null)
            {
                // In evolution select mode, Enter opens the evolution window. Its ary1_ holds the
                // whole current page and its page_ is the current selection.
                if (this.type_ == TYPE_EVOLUTION_SELECT)
                {
                    this.dialog_ = new SubForm(TYPE_EVOLUTION_WINDOW);
                    this.dialog_.data_ = dataPack;
                    this.dialog_.ary1_ = new Vector();
                    using (List<DataPack>.Enumerator enumerator3 = list4.GetEnumerator())
                    {
                        while (enumerator3.MoveNext())
                        {
                            DataPack current5 = enumerator3.Current;
                            this.dialog_.ary1_.Add(current5);
                        }
                    }
                    this.dialog_.page_ = this.select_;
                    return this.Push(this.dialog_);
                }
                // For parts, ary1_ holds only the type 1 entries, so page2 is the selection's
                // index among the parts, not its index on the page.
                if (dataPack.type_ == 1)
                {
                    int page2 = 0;
                    Vector vector = new Vector();
                    foreach (DataPack current6 in list4)
                    {
                        if (current6.type_ != 1)
                        {
                            continue;
                        }
                        vector.Add(current6.Get<Parts>());
                        if (list4[this.select_] == current6)
                        {
                            page2 = vector.Size() - 1;
                        }
                    }
                    this.dialog_ = new SubForm(TYPE_PARTS_INFO);
                    this.dialog_.ary1_ = vector;
                    this.dialog_.page_ = page2;
                    return this.Push(this.dialog_);
                }
            }
            else
            {
                // Soft label 30 switches mode_ between 0 and 1 and ends the frame.
                if (this.apdat_.IsPushSoftLabel(30))
                {
                    this.mode_ = (this.mode_ + 1) % 2;
                    return true;
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return this.Pop();
                }
                // KEY_EXT2 uses the selected item, but only when it is in stock and IsUsable()
                // returns true.
                if (this.canvas_.CheckKeyPulse(Canvas.KEY_EXT2) && dataPack != null && dataPack.type_ == 4)
                {
                    ItemData itemData = dataPack.Get<ItemData>();
                    if (itemData.GetStock() > 0 && itemData.IsUsable())
                    {
                        long useTime_ = itemData.useTime_;
                        // An item whose id equals TYPE_RIVALRACE_RESULT opens a list of the normal
                        // entries whose levelupPossible_ is set. If there are none, a message is
                        // shown instead.
                        if (itemData.id_ == TYPE_RIVALRACE_RESULT)
                        {
                            apdat_.ClearTouchGuide(19);
                            List<int> list5 = new List<int>();
                            foreach (int num2 in apdat_.GetNormalEntries())
                            {
                                if (num2 >= 0 && apdat_.entryData_[num2].levelupPossible_)
                                {
                                    list5.Add(num2);
                                }
                            }
                            if (list5.Count <= 0)
                            {
                                return Push(MyFormBase.LT("優勝済みのレースがありません"));
                            }
                            dialog_ = new SubForm(TYPE_LVUP_RACE_LIST);
                            dialog_.list1_ = list5.ToArray();
                            return Push(dialog_);
                        }
                        // Items with flag 16384 open the lottery form, but only once apdat_ flag
                        // 1024 is set. The lottery form is pushed and this form is then popped.
                        if (itemData.Check(16384L))
                        {
                            if (!apdat_.Check(1024))
                            {
                                return Push(MyFormBase.LT("ゲームを進めると\nくじが引けるようになります"));
                            }
                            SubForm subForm = new SubForm(TYPE_LOTTERY);
                            subForm.itemData_ = itemData;
                            base.Push(subForm);
                            return this.Pop();
                        }
                        // useType_ 0 targets every member of every group, and useType_ 2 targets
                        // each group's driver, skipping -1. The resulting ids go to
                        // TYPE_USE_TOOL_CHARA. Any other use type opens TYPE_USE_TOOL.
                        if (itemData.useType_ == 0 || itemData.useType_ == 2)
                        {
                            List<int> list6 = new List<int>();
                            if (itemData.useType_ == 0)
                            {
                                // apdat_.groups_ is copied into a new list before it is
                                // enumerated.
                                using (List<Group>.Enumerator enumerator5 = new List<Group>(this.apdat_.groups_).GetEnumerator())
                                {
                                    while (enumerator5.MoveNext())
                                    {
                                        Group current7 = enumerator5.Current;
                                        foreach (Character current8 in current7.GetMembers())
                                        {
                                            list6.Add(current8.id_);
                                        }
                                    }
                                }
                            }
                            else if (itemData.useType_ == 2)
                            {
                                using (List<Group>.Enumerator enumerator6 = new List<Group>(this.apdat_.groups_).GetEnumerator())
                                {
                                    while (enumerator6.MoveNext())
                                    {
                                        Group current9 = enumerator6.Current;
                                        if (!(current9.driver_ == -1))
                                        {
                                            list6.Add(current9.driver_);
                                        }
                                    }
                                }
                            }
                            this.dialog_ = new SubForm(TYPE_USE_TOOL_CHARA);
                            this.dialog_.list1_ = list6.ToArray();
                            this.dialog_.itemData_ = itemData;
                            this.dialog_.chara_ = this.chara_;
                            // When the current character is in the list, page_ is set to its index
                            // so the chooser opens on it. Otherwise page_ is left unchanged.
                            if (this.chara_ != null)
                            {
                                for (int num3 = 0; num3 < this.dialog_.list1_.Length; num3++)
                                {
                                    if (this.dialog_.list1_[num3] == this.chara_.id_)
                                    {
                                        this.dialog_.page_ = num3;
                                    }
                                }
                            }
                            return this.Push(this.dialog_);
                        }
                        else
                        {
                            this.dialog_ = new SubForm(TYPE_USE_TOOL);
                            this.dialog_.itemData_ = itemData;
                            return this.Push(this.dialog_);
                        }
                    }
                }
            }
            return true;
        }
    }
}
