// 広告のオファーウォール: 開いて、そこで得たポイントをメダルに換える
namespace system.form
{
	public static class TapjoyForm
	{
		public static bool ShowOfferwall()
		{
			return system.tapjoy.MyTapjoy.GetInstance().ShowOffers();
		}

		/** Moves the offerwall points into medals; true when there were any (a message is shown). */
		public static bool AcquireBalance()
		{
			system.tapjoy.MyTapjoy tj = system.tapjoy.MyTapjoy.GetInstance();
			int balance = tj.GetBalance();
			if (balance <= 0)
			{
				return false;
			}
			tj.SubBalance(balance);
			main.AppData app = main.AppData.GetInstance();
			app.AddMedal(balance, 1);
			app.AutoSave();
			app.Push(global::form.SubForm.MakeDialog(system.KairoText.LT("メダル<0>枚を獲得しました", balance)));
			return true;
		}
	}
}
