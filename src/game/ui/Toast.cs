/*
 * Keeps a static queue of short messages and draws each one as shadowed text that rises from the
 * screen centre and fades out within two seconds. A message is bound to the form on top when it is
 * first drawn, and it is dropped once another form covers it.
 */
using System.Collections.Generic;
using java.lang;
using kairo.unity.ui;
using kairo.unity.form;


namespace game.ui
{
public class Toast
{
	private static List<ToasMsg> messages_ = new List<ToasMsg>();

	public static int COLOR_RED = Graphics.GetColorOfRGB(255,30,30);
	public static int COLOR_BLUE = Graphics.GetColorOfRGB(30,30,255);
	public static int COLOR_AQUA = Graphics.GetColorOfRGB(30,255,255);

	private struct ToasMsg
	{
		public FormBase Form;
		public string Message;
		public long Time;
		public int Color;
		public ToasMsg(string msg, int color) {
			Form = null;
			Message = msg;
			Time = JSystem.CurrentTimeMillis();
			Color = color;
		}
	}

	public static void Add(string message) {
		Add(message,Graphics.GetColorOfRGB(255,30,30));
	}
	public static void Add(string message, int color) {
		messages_.Add(new ToasMsg(message,color));
	}
	public static void Draw(Graphics g) {
		Font.PushLocalizeSetting(false);
		surface.GameView gameView = surface.GameView.GetInstance();
		FormManagerBase fmg = IApplication.GetCurrentApp().GetFormManager();
		long display_time = 2000;

		for (int i = 0; i < messages_.Count; i++)
		{
			ToasMsg t = messages_[i];
			long diff = JSystem.CurrentTimeMillis()-t.Time;
			// Besides expiry after 2000 ms, a negative age caused by a clock change also drops the
			// message. The i-- keeps the loop from skipping the next entry.
			if(diff<0 || diff>display_time || (t.Form!=null && fmg.GetTopForm()!=t.Form))
			{
				messages_.RemoveAt(i);
				i--;
				continue;
			}
			if(t.Form==null) {
				t.Form=fmg.GetTopForm();
				// ToasMsg is a struct, so the updated copy must be written back into the list.
				messages_[i] = t;
			}

			float x = gameView.GetGameWidth()/2;
			float y = gameView.GetGameHeight()/2 - (float)diff/100;
			// Alpha fades from 255 to 0 over the last 500 ms. For example, at 1750 ms the elapsed
			// argument is 250.
			int aval = kairo.unity.graph.Graph.Easing(255,0,500,(int)(diff-(display_time-500)));
			
			int r = (t.Color>>16)&0xff;
			int gr = (t.Color>>8)&0xff;
			int b = t.Color&0xff;

			g.PushFont(8);

			g.SetColor(0,0,0,aval);

			g.DrawString(t.Message, x, y+0.5f, 2);
			g.DrawString(t.Message, x+0.5f, y+0.5f, 2);
			g.DrawString(t.Message, x+0.5f, y, 2);

			g.SetColor(r,gr,b,aval);

			g.DrawString(t.Message, x, y, 2);

			g.PopFont();
		}
		Font.PopLocalizeSetting();
	}
	public static void Clear() {
		messages_.Clear();
	}
}

}
