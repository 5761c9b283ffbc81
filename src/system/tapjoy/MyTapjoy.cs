/*
 * Concrete component that passes the SDK key, offerwall name and movie name to the base class with
 * logging on. GetInstance creates a GameObject carrying it on the first call and returns the
 * shared instance.
 */
using UnityEngine;
using kairo.unity.ui;
using kairo.unity.util;

namespace system.tapjoy
{
	/// <summary>
	/// 広告管理クラス
	/// </summary>
	public class MyTapjoy : ui.Tapjoy
	{
		private const string SDK_KEY = "YOUR_TAPJOY_SDK_KEY";
		private const string OFFEREALL_NAME = "GetFreeMedal";
		private const string MOVIEAD_NAME = "PlayAd";

		public MyTapjoy()
		: base(SDK_KEY, OFFEREALL_NAME, MOVIEAD_NAME, true)
		{
		}

		public static new MyTapjoy GetInstance()
		{
			//生成してないときだけ生成する
			if (instance_ == null) {
				instance_ = new GameObject("MyTapjoy").AddComponent<MyTapjoy>();
			}
			return (MyTapjoy)instance_;
		}
	}
}
