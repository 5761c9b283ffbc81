/*
 * Builds the lottery screen's data, draws its category panels and rolls prizes. The constructor
 * fills one panel slot per category from AppData's lottery table. It also finds a sample part and
 * two sample car kits for the previews, and collects the shown limited lotteries, picking one
 * featured entry by weight. DrawCategory renders one panel around a centre point, animated by
 * scroll_, and returns its bounding box. MakeLotteryItem draws a prize category from the lottery's
 * ratios and gathers matching candidates. It then weighs them by value bucket and rarity and
 * builds the car kit, part or item it returns.
 */
using UnityEngine;
using kairo.unity.ui;
using System;
using System.Collections.Generic;
using main;
using data;
using java.util;
using Graphics = kairo.unity.ui.Graphics;

namespace game.ui
{
  public class LotteryManager
  {
    public Vector boxes_ = new Vector();
    public Vector effects_ = new Vector();
    public Vector boxBuffer_ = new Vector();
    public AppData apdat_;
    public List<LotObject> lotRopes_;
    public LotData[] categories_;
    public LotData[] lotteries_;
    public int shake_;
    public int scissorFrame_;
    public const int MODE_FADE_IN         = 0;
    public const int MODE_SELECT_CATEGORY = 1;
    public const int MODE_SELECT_COUNT    = 2;
    public const int MODE_START           = 3;
    public const int MODE_RUN             = 4;
    public const int MODE_DECIDE          = 5;
    public const int MODE_FINISH          = 6;
    public const int MODE_CLOSE           = 7;
    public const int MODE_FADE_OUT       = 99;
    public int category_;
    /// <summary>
    /// Frame counter that DrawCategory reads as the rotation of the category-1 extra sprite, the
    /// shine phase of the label and the marquee offset of the description.
    /// </summary>
    public int scroll_;
    public const int CATE_WIDTH = 75;
    public const int CATE_HEIGHT = 98;
    public const int COUNT_WIDTH = 79;
    public const int COUNT_HEIGHT = 71;
    public int[] scissors_;
    private PartsData sampleParts_;
    private CarKit sampleCar_;
    private CarKit samplePremiumCar_;
    /// <summary>
    /// One DataPack per shown limited lottery; limitedLottery_ is the featured one of these, or
    /// null when the weighted pick gives -1.
    /// </summary>
    public List<DataPack> limitedLotteries_;
    public DataPack limitedLottery_;

    //===========================================================================

    public LotteryManager()
    {
      apdat_ = AppData.GetInstance();

      lotRopes_ = new List<LotObject>();
      // Fifteen rope objects whose third argument steps by 13, from 0 up to 182.
      for (int i = 0; i < 15; i ++) {
        lotRopes_.Add(new LotObject(0, 0, i * 13, 0, 0));
      }
      // Panel order: slot 0 shows category 2, slot 1 category 0 and slot 2 category 1. A slot
      // stays null when no entry has that category and a num_ of 1.
      int[] chooseCategory = new int[] { 2, 0, 1 };
      categories_ = new LotData[chooseCategory.Length];
      for (int i = 0; i < categories_.Length; i ++) {
        int category = chooseCategory[i];
        foreach (LotData lotdat in apdat_.lotData_) {
          if (lotdat != null && lotdat.category_ == category && lotdat.num_ == 1) {
            categories_[i] = lotdat;
            break;
          }
        }
      }
      // Preview part for the parts panel: the first non-null entry with rare_ 0 and type_ 1, or
      // null if none matches.
      foreach (PartsData partsdat in apdat_.partsData_) {
        if (partsdat != null && partsdat.rare_ == 0 && partsdat.type_ == 1) {
          sampleParts_ = partsdat;
          break;
        }
      }
      sampleCar_ = new CarKit(new Car(0, 0, 19));
      sampleCar_.isLots_ = true;
      samplePremiumCar_ = new CarKit(new Car(0, 0, 18));
      samplePremiumCar_.isLots_ = true;
      scroll_ = 0;

      //期間限定ガチャいれよう
      limitedLotteries_ = new List<DataPack>();
      limitedLottery_ = null;
      // Weights line up with limitedLotData_ by index. Null and hidden entries keep 0, a shown one
      // gets 100 and a new one 1000000, so one of each weighs 1000000 against 100.
      int[] prob = new int[apdat_.limitedLotData_.Length];
      for (int n = 0; n < apdat_.limitedLotData_.Length; n++) {
        if (apdat_.limitedLotData_[n] == null) continue;
        if (apdat_.limitedLotData_[n].shown_) {
          //たまに出す
          prob[n] = 100;
          if (apdat_.limitedLotData_[n].new_) {
            //ずっと出すよ～
            prob[n] = 100 * 10000;
          }
          limitedLotteries_.Add(new DataPack(apdat_.limitedLotData_[n]));
        }
      }
      // The result is used as an index into limitedLotData_, with -1 meaning no choice. The loop
      // then finds the DataPack that wraps that same object, compared by reference.
      int choice = Util.RandomChoice(prob);
      if (choice != -1) {
        foreach (DataPack dp in limitedLotteries_) {
          if (dp.data_ == (object)apdat_.limitedLotData_[choice]) {
            limitedLottery_ = dp;
          }
        }
      }
    }

    public void Dispose()
    {
    }

    //===========================================================================

    private static int[] DrawCategory_Result = new int[4];
    /// <summary>
    /// Draws one category panel centred on (x, y) and returns its left, top, width and height from
    /// the bounding rect of seb 23. The array is the shared static DrawCategory_Result, so the next
    /// call overwrites it and callers must copy what they keep.
    /// </summary>
    public int[] DrawCategory(Graphics g, int x, int y, LotData category, int jump, bool dark, bool focus, bool select)
    {
      int[] bound = apdat_.resLottery_.seb[23].GetBoundingRect();
      int w = bound[2];
      int h = bound[3];
      int[] result = DrawCategory_Result;
      result[0] = x - w / 2;
      result[1] = y - h / 2;
      result[2] = w;
      result[3] = h;
      x -= w / 2;
      y -= h / 2;

      //枠
      apdat_.resLottery_.DrawSeb(g, x, y, 23, 0);

      // Preview centre: horizontally centred and CATE_WIDTH (75) below the frame top.
      int cx = x + w / 2;
      int cy = y + CATE_WIDTH;
      if (category.category_ == 1) {
        g.PushMatrix(Matrix.RotateTemporary(scroll_, 0, 0));
        apdat_.resLottery_.DrawSeb(g, cx, cy - 20, 26);
        g.PopMatrix();
      }

      // Ball and preview are drawn at 0.5 × 1.5 = 0.75 scale, and the part size becomes 50 × 1.5 =
      // 75.
      float zoomScale = 1.5f;
      g.PushMatrix(Matrix.ScaleTemporary(0.5f * zoomScale, 0.5f * zoomScale, 0, 0));
      g.SetRenderMode(1, 128, 127);
      apdat_.resLottery_.DrawSeb(g, cx, cy, 11);
      g.SetRenderMode();

      // Ball image 16 when the lottery's category-0 (car) weight is positive, else 14. Flag 2
      // selects ball mode 2 here and the shining label below.
      int ballindex = 14;
      if (category.ratios_[0] > 0) {
        ballindex = 16;
      }
      int ballmode = 0;
      if (category.Check(2L)) {
        ballmode = 2;
      }
      apdat_.resLottery_.DrawSeb(g, cx, cy, ballindex, ballmode);
      g.PopMatrix();

      int param = category.category_;
      if (param == 0) {
        apdat_.DrawKit(g, cx, cy - 5 - jump, sampleCar_, 0.5f * zoomScale, false, true);
      }
      if (param == 1) {
        apdat_.DrawKit(g, cx, cy - 5 - jump, samplePremiumCar_, 0.5f * zoomScale, false, true);
      }
      if (param == 2) {
        // The part is drawn twice with different GetDrawParts flags; only the second copy is
        // lifted by jump.
        apdat_.DrawParts(g, cx, cy - 6, sampleParts_, 0, (int)(50 * zoomScale), apdat_.GetDrawParts(false, true, false, false, true), true, false, -1);
        apdat_.DrawParts(g, cx, cy - 6 - jump, sampleParts_, 0, (int)(50 * zoomScale), apdat_.GetDrawParts(false, false, true, false, true), true, false, -1);
      }

      //ガチャ箱の名前
      g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
      int wide = apdat_.resLottery_.seb[24].GetBoundingRect(category.category_)[2] / 2;
      if (category.Check(2L)) {
        apdat_.DrawSebShine(g, x + w / 2 - wide / 2, y + 4, apdat_.resLottery_.seb[24], category.category_, scroll_, 1);
      } else {
        apdat_.resLottery_.DrawSeb(g, x + w / 2 - wide / 2, y + 4, 24, category.category_);
      }
      g.PopMatrix();

      //名前
      cy = y + h - 12;
      g.PushFont(8);
      // The text repeats every namew pixels (its width plus a 60 px gap) and is drawn twice, so
      // one copy fills in as the other scrolls off. Example: width 100 gives namew 160, and
      // scroll_ 250 gives 210 % 160 = 50, so the copies start at x - 45 and x + 115. Below scroll_
      // 40 the C# remainder is negative and the text sits right of x + 5.
      int namew = g.StringWidth(category.explain_) + 60;
      int scroll = scroll_ - 40;
      int px = x + 5 - scroll % namew;
      // Clip keeps the text 3 px inside each side of the panel.
      g.PushClip(x + 3, 0, w - 6, 240);
      //黒帯
      g.SetColor(0, 0, 0, 128);
      g.FillRect(x, cy - 1, w, 10);

      g.SetColor(255, 255, 255);
      g.DrawString(category.explain_, px, cy);
      g.DrawString(category.explain_, px + namew, cy);
      g.PopClip();
      g.PopFont();

      //前の枠
      apdat_.resLottery_.DrawSeb(g, x, y, 23, 1);

      // A free lottery shows its badge only while selected. A paid lottery with free tickets shows
      // the ticket icon and count at the lower left.
      if (select && category.free_) {
        g.PushMatrix(Matrix.TranslateTemporary(x + w / 2, y + h + 8));
        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
        apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 0, 34);
        apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 1, 34);
        g.PopMatrix();
        g.PopMatrix();
      }
      else if (!category.free_ && category.GetFreeTicketsNum() > 0) {
        //無料チケットを持っているとき
        ItemData itemdat = category.GetFreeTicket();
        apdat_.DrawIcon(g, x + 3, y + h - 28, itemdat, false);
        int itemx = x + 3 + 12;
        int itemy = y + h - 28 + 3;
        apdat_.DrawNumImage(g, 95, category.GetFreeTicketsNum(), itemx + 5, itemy, 0, 0);
      }

      // Redraws the back frame with a tint; dark wins when both flags are set.
      if (dark || focus) {
        if (dark) {
        g.PushBlendMode(1, 0, 0, 0, 255);
        g.PushRenderMode(1, 164, 91);
        }
        else if (focus) {
        g.PushBlendMode(1, 255, 255, 255, 255);
        g.PushRenderMode(1, 64, 64 * 3 - 1);
      }
        apdat_.resLottery_.DrawSeb(g, x, y, 23, 0);
          g.PopRenderMode();
        g.PopBlendMode();
      }

      return result;
    }

    
    /// <summary>
    /// Candidate prize: Value is its bucket in the 11-slot ratio table, and Rare halves its weight
    /// once per level.
    /// </summary>
    public struct LotPrize {
      public DataPack Data;
      public int Value;
      public int Rare;
      public LotPrize(DataPack data, int value, int rare) {
        Data = data; Value = value; Rare = rare;
      }
    }
    /// <summary>
    /// Rolls one prize for lot. For cars, premium 0 takes rare 0, 1 takes rare 1 and 2 takes rare 2
    /// or more; parts and items take rare 0 for premium 0 and rare above 0 otherwise. Returns a new
    /// CarKit or Parts wrapped in a DataPack, or the item candidate's own DataPack.
    /// </summary>
    public DataPack MakeLotteryItem(LotData lot, int premium, bool free) {
      DataPack ret = null;

      while (ret == null) {
        List<LotPrize> choice = new List<LotPrize>();

        int category = 0;
        // Each pass redraws the category and its style or type, so an empty subset just leads to
        // another roll.
        while (choice.Count == 0) {
          category = Util.RandomChoice(lot.ratios_);

          if (category == 0) {
            List<LimitedLotteryData> limitedCar = new List<LimitedLotteryData>();
            foreach (LimitedLotteryData l in apdat_.limitedLotData_) {
              if (l == null) continue;
              if (l.shown_) {
                // Chance per limited entry is ratio_ against Util.Random(10000). It is cut to a
                // tenth for premium 0 and set to 10000 for premium 2; for example, ratio_ 500
                // becomes 50 on a normal roll.
                int rate = l.ratio_;
                //通常ガチャ
                if (premium == 0) {
                  rate /= 10;
                }
                //激アツガチャ
                if (premium == 2) {
                  rate = 10000;
                }
                if (Util.Random(10000) < rate) {
                  limitedCar.Add(l);
                }
              }
            }
            if (limitedCar.Count > 0) {
              LimitedLotteryData llot = limitedCar[Util.Random(limitedCar.Count)];
              // Weights indexed by car id: each contents_ row holds a carData_ index and its
              // weight, and unlisted cars stay 0.
              int[] prob = new int[apdat_.carData_.Length];
              for (int n = 0; n < prob.Length; n++) prob[n] = 0;
              foreach (int[] content in llot.contents_) {
                CarData cardata = apdat_.carData_[content[0]];
                int num = content[1];
                prob[cardata.id_] = num;
              }
              int car = Util.RandomChoice(prob);
              if (car != -1) {
                CarData cardata = apdat_.carData_[car];
                choice.Add(new LotPrize(new DataPack(cardata), cardata.GetValue(0), cardata.rare_));
                // A limited car leaves the category loop with this single candidate and skips the
                // body-style pool.
                break;
              }
            }

            //服の種類(車高)を一つだけ抽出し、それにマッチするデータから当たりを返す
            int style = Util.Random(apdat_.bodyStyleData_.Length);
            foreach (CarData cardata in apdat_.carData_) {
              if (cardata == null || !cardata.isLottery_ || cardata.bodyStyle_ != style) continue;
              //無料の時はデフォルト車が抽出されないようにする
              if (free && premium == 0 && !cardata.Check(256L)) continue;
              //通常ガチャ
              if (premium == 0 && cardata.rare_ != 0) continue;
              //プレミアムガチャ
              if (premium == 1 && cardata.rare_ != 1) continue;
              //激アツガチャ
              if (premium == 2 && cardata.rare_ < 2) continue;
              choice.Add(new LotPrize(new DataPack(cardata), cardata.GetValue(0), cardata.rare_));
            }

          }
          if (category == 1) {
            float[] prob = new float[apdat_.partsData_.Length];
            //あるタイプのパーツを一つだけ抽出し、それにマッチするデータから当たりを返す
            int type = Util.Random(apdat_.partsTypeData_.Length);
            foreach (PartsData partsdat in apdat_.partsData_) {
              if (partsdat == null || !partsdat.isLottery_ || type != partsdat.type_) continue;
              // Free normal rolls only take parts with flag 2.
              if (free && premium == 0 && !partsdat.Check(2L)) continue;
              //通常ガチャは通常のみ、それ以外はレアのみ
              if (premium > 0 ? partsdat.rare_ == 0 : partsdat.rare_ > 0) continue;
              choice.Add(new LotPrize(new DataPack(partsdat), partsdat.GetValue(0), partsdat.rare_));
            }
          }
          if (category == 2) {
            //声・演出のタイプを一つだけ抽出し、それにマッチするデータから当たりを返す
            int type = Util.Random(8);
            foreach (ItemData itemdat in apdat_.itemData_) {
              if (itemdat == null || !itemdat.isLottery_) continue;
              //通常ガチャは通常のみ、それ以外はレアのみ
              if (premium > 0 ? itemdat.rare_ == 0 : itemdat.rare_ > 0) continue;
              // Only type 0 (flag 8), type 1 (flag 32) and type 2 (any item) admit candidates. A
              // type of 3 or more leaves choice empty, so the category is rolled again.
              bool ok = false;
              if (type == 0 && itemdat.Check(8L)) {
                ok = true;
              } else if (type == 1 && itemdat.Check(32L)) {
                ok = true;
              } else if (type == 2) {
                ok = true;
              }
              if (ok) {
                choice.Add(new LotPrize(new DataPack(itemdat), itemdat.GetValue(), itemdat.rare_));
              }
            }
          }
        }
        //chose出来たので、抽出
        if (choice.Count <= 0) {
          return null;
        }

        
        // One weight per value bucket 0 to 10 from ValueRatio for the rolled category; a prize
        // whose Value is outside 0 to 10 never matches a bucket.
        int[] ratio = new int[11];

        //出現しやすさを管理している。
        for (int n = 0; n < ratio.Length; n++) {
          if (category == 0) {
            ratio[n] = ValueRatio.GetRatio(ValueRatio.Type.Car, n, true);
          }
          if (category == 1) {
            ratio[n] = ValueRatio.GetRatio(ValueRatio.Type.Parts, n, true);
          }
          if (category == 2) {
            ratio[n] = ValueRatio.GetRatio(ValueRatio.Type.Item, n, true);
          }
        }

        while (true) {
          //数が少ないものを出しやすくします
          int choiceValue = Util.RandomChoice(ratio);
          List<LotPrize> ch = new List<LotPrize>();
          foreach (LotPrize val in choice) {
            if (val.Value == choiceValue) {
              ch.Add(val);
            }
          }

          // An empty bucket has its weight zeroed before the retry.
          if (ch.Count <= 0) {
            ratio[choiceValue] = 0;
            continue;
          }
          int[] ratio2 = new int[ch.Count];
          //レアリティによる出現割合の抽出
          for (int n = 0; n < ratio2.Length; n++) {
            // Base weight is 100, or the car's lotRatio_, halved once per rarity level and passed
            // through AppData.ClampMin with 1. Example: rare 2 gives 100, 50, 25; rare 7 reaches 0
            // before the clamp.
            int n2 = 100;
            if (ch[n].Data.type_ == 2) {
              //車は基準値がデータで決まっているので抽出
              n2 = ch[n].Data.Get<CarData>().lotRatio_;
            }
            for (int r = 0; r < ch[n].Rare; r++) {
              //倍々に排
              n2 /= 2;
            }
            ratio2[n] = AppData.ClampMin(n2, 1);
          }
          int idx = Util.RandomChoice(ratio2);
          
          DataPack data = ch[idx].Data;
          if (data.type_ == 2) {
            // Car prizes become a fresh Car inside a CarKit, with durability_ from GetSpeck and
            // isLots_ set.
            Car newcar = new Car(0, 0, data.Get<CarData>().id_);
            //車は作る時点でスペック確定
            newcar.durability_ = newcar.GetSpeck(0, true, true);
            newcar.isLots_ = true;
            return new DataPack(new CarKit(newcar));
          } else if (data.type_ == 0) {
            Parts parts = new Parts(data.Get<PartsData>(), (TeamData)null);
            parts.SetRandomFeature();
            // Grade from Util.Random(100): below 2 gives grade 3, 2 to 7 grade 2 and 8 to 19 grade
            // 1; higher values leave SetGrade uncalled.
            int ranking = Util.Random(100);
            if (ranking < 2) {
              parts.SetGrade(3);
            } else if (ranking < 8) {
              parts.SetGrade(2);
            } else if (ranking < 20) {
              parts.SetGrade(1);
            }
            return new DataPack(parts);
          } else if (data.type_ == 4) {
            // Items return the candidate DataPack itself, the same reference held in choice.
            return data;
          }
        }
      }
      return ret;
    }
  }
}
