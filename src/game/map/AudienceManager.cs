/*
 * Builds and runs the crowd for a race map. Create turns the map chips that pass a flag check into
 * AudienceChip cells, registers their spots in a spatial index, and samples the course into points
 * that carry a running course distance. It then sweeps the region between each pair of
 * neighbouring samples to give every spot a course position. When the map has an entry, Init sets
 * crowd levels, chip frames and per-spot attention, then keeps only positioned spots, sorted by
 * position. During the race, Attention checks which spots a car has just passed and rolls a
 * reaction, AddAttention turns a success into effects or points, and Update counts down the
 * cooldowns of spots that reacted.
 */
using data;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.bsp;
using main;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace game.map
{
  /// <summary>
  /// Lazily created singleton. Create must run before Attention or Update, and Init must have built
  /// spots_ and updateSpots_ for them to work.
  /// </summary>
  public class AudienceManager
  {
    private static AudienceManager instance_;
    private AppData apdat_;
    /// <summary>
    /// Indexed as map_[row][column]. A chip model several cells in size fills the cells above and
    /// to the left of the cell where its MapChip is stored.
    /// </summary>
    public AudienceChip[][] map_;
    public List<AudienceChip> list_;
    public List<AudienceSpot> spots_;
    public List<AudienceSpot> updateSpots_;
    /// <summary>
    /// Indexed by car.group_.id_, so group ids must be 0 to 2. Attention uses it to detect the
    /// frame a car starts boosting.
    /// </summary>
    public bool[] lastBoost_ = new bool[3];
    /// <summary>
    /// Spatial index of every spot. Create uses it to fetch only the spots inside a bounding
    /// rectangle.
    /// </summary>
    private BspMap<AudienceSpot> bsp_;
    public int audienceTotal_;
    /// <summary>
    /// Sum of LevelMax over all chips. Init treats it as seat capacity and divides by it.
    /// </summary>
    public int seatMax_;
    /// <summary>
    /// Comparison delegate for sorting spots, built on the first Init and reused afterwards.
    /// </summary>
    private static ArrayUtil.CompareMethod<AudienceSpot> sa;

    private AudienceManager()
    {
      this.apdat_ = AppData.GetInstance();
    }

    public static AudienceManager GetInstance()
    {
      if (AudienceManager.instance_ == null)
        AudienceManager.instance_ = new AudienceManager();
      return AudienceManager.instance_;
    }

    /// <summary>
    /// The three phases must run in this order: build the chip cells and spots, sample the course,
    /// then stamp course positions onto the spots. Only then can Init run.
    /// </summary>
    public void Create(Map map)
    {
      int widthNum = map.GetWidthNum();
      int heightNum = map.GetHeightNum();
      this.bsp_ = new BspMap<AudienceSpot>(120, 120);
      this.list_ = new List<AudienceChip>();
      this.map_ = new AudienceChip[map.GetHeightNum()][];
      for (int index1 = 0; index1 < this.map_.Length; ++index1)
      {
        this.map_[index1] = new AudienceChip[map.GetWidthNum()];
        for (int index2 = 0; index2 < this.map_[index1].Length; ++index2)
        {
          // The innermost index walks the chip layers stacked on one cell.
          for (int index3 = 0; index3 < map.mapchips_[index1][index2].Length; ++index3)
          {
            MapChip mapChip = map.mapchips_[index1][index2][index3];
            if (mapChip != null && mapChip.Check(268435456))
            {
              ChipModel model = mapChip.GetModel();
              // The chip at (index1, index2) acts as the bottom-right cell of its model, so index1
              // - index4 and index2 - index5 must stay at or above 0.
              for (int index4 = 0; index4 < model.GetHeightNum(); ++index4)
              {
                for (int index5 = 0; index5 < model.GetWidthNum(); ++index5)
                {
                  // Each covered cell gets its own AudienceChip sharing the same MapChip, and
                  // every one of its spots enters the spatial index.
                  AudienceChip audienceChip = this.map_[index1 - index4][index2 - index5] = new AudienceChip(mapChip, index2 - index5, index1 - index4, model.GetAttentionLevel(mapChip.GetFrame()));
                  this.list_.Add(audienceChip);
                  for (int index6 = 0; index6 < audienceChip.Spots.Length; ++index6)
                    this.bsp_.Add(audienceChip.Spots[index6]);
                }
              }
            }
          }
        }
      }
      // Pairs each non-child stand with the first child stand that shares its MapChip. Init later
      // copies levels through Child, so a stand that Init picks needs this link.
      foreach (AudienceChip current1 in this.list_)
      {
        if (current1.IsStand && !current1.IsChild)
        {
          MapChip chip1 = current1.GetChip();
          foreach (AudienceChip current2 in this.list_)
          {
            if (current2.IsStand && current2.IsChild && (object) chip1 == (object) current2.GetChip())
            {
              current1.Child = current2;
              break;
            }
          }
        }
      }
      // Each entry holds five floats: sample x, sample z, cross-direction x, cross-direction z,
      // and the course distance at that sample.
      List<float[]> numArrayList = new List<float[]>(256);
      Vector3D[] vs = new Vector3D[4];
      Vector3D[] n1 = new Vector3D[3];
      for (int index7 = 0; index7 < map.checkPoints_.Length; ++index7)
      {
        // Wraps backwards around the checkpoint ring. For example, with 8 checkpoints, index 0
        // reads checkpoints 6 and 7.
        CheckPoint checkPoint1 = map.checkPoints_[(index7 - 2 + map.checkPoints_.Length) % map.checkPoints_.Length];
        CheckPoint checkPoint2 = map.checkPoints_[(index7 - 1 + map.checkPoints_.Length) % map.checkPoints_.Length];
        CheckPoint check = map.checkPoints_[index7];
        // On a straight, the preceding checkpoint must be on a CornerNode. Samples start at that
        // checkpoint's targetPos, offset by half the straight's width along its normal. The normal
        // is flipped when that corner reports CheckReverse.
        if (!check.IsCorner())
        {
          StraightNode straightNode = map.course_[check.section_] as StraightNode;
          Vector3D normal = straightNode.normal_;
          float num1 = normal.GetX();
          float num2 = normal.GetZ();
          if ((map.course_[checkPoint2.section_] as CornerNode).CheckReverse())
          {
            num1 *= -1f;
            num2 *= -1f;
          }
          Vector3D targetPos = checkPoint2.targetPos_;
          float num3 = targetPos.GetX() + num1 * straightNode.width_ / 2f;
          float num4 = targetPos.GetZ() + num2 * straightNode.width_ / 2f;
          // Samples every 20 units strictly below dist_. For example, a dist_ of 50 gives samples
          // at 0, 20 and 40.
          for (int dist = 0; dist < check.dist_; dist += 20)
          {
            // The cross direction is (-z, x/2) of the preceding targetVec, divided by its length
            // to make it unit length.
            float num5 = -checkPoint2.targetVec_.GetZ() * 1f;
            float num6 = checkPoint2.targetVec_.GetX() / 2f;
            float num7 = FastMath.Sqrt((float) ((double) num5 * (double) num5 + (double) num6 * (double) num6));
            float num8 = num5 / num7;
            float num9 = num6 / num7;
            float[] numArray = new float[5]
            {
              num3 + checkPoint2.targetVec_.GetX() * (float) dist,
              num4 + checkPoint2.targetVec_.GetZ() * (float) dist,
              num8,
              num9,
              0.0f
            };
            Vector3D n2 = checkPoint2.targetVec_;
            Vector3D t = checkPoint2.targetPos_;
            float x2 = -n2.GetZ() * 1f;
            float x3 = n2.GetX() / 2f;
            // Intersects the preceding checkpoint's travel line with the sample's cross line. The
            // DotProduct value of that crossing point, clamped to 0..dist_, is added to untilDist_
            // to give the sample's course distance.
            Vector3D crossLine = KairoMath.GetCrossLine(t.GetX(), t.GetZ(), t.GetX() + n2.GetX(), t.GetZ() + n2.GetZ(), numArray[0], numArray[1], numArray[0] + x2, numArray[1] + x3);
            float x4 = KairoMath.DotProduct(t.GetX(), t.GetZ(), t.GetX() + n2.GetX(), t.GetZ() + n2.GetZ(), crossLine.GetX(), crossLine.GetZ());
            numArray[4] = check.untilDist_ + AppData.Clamp(x4, 0.0f, (float) check.dist_);
            numArrayList.Add(numArray);
          }
        }
        else
        {
          // On a corner, the arc is sampled every 20 units. The rotation angle is eased from 0 to
          // arcAngle_ and applied to arcVec1_. That vector is scaled by half a width eased from
          // the previous straight's width to the next one's, and offset from arcPos_.
          CornerNode corner = map.course_[check.section_] as CornerNode;
          float x1 = check.arcPos_.GetX();
          float z = check.arcPos_.GetZ();
          // The neighbouring sections wrap around the course and must be StraightNodes.
          StraightNode straightNode1 = map.course_[(check.section_ - 1 + map.course_.Length) % map.course_.Length] as StraightNode;
          StraightNode straightNode2 = map.course_[(check.section_ + 1 + map.course_.Length) % map.course_.Length] as StraightNode;
          Vector3D targetVec1 = checkPoint1.targetVec_;
          Vector3D targetVec2 = check.targetVec_;
          // Builds unit cross directions from the two checkpoints' targetVecs. Samples ease from
          // one to the other across the corner.
          float x2 = -targetVec1.GetZ() * 1f;
          float x3 = targetVec1.GetX() / 2f;
          float x4 = -targetVec2.GetZ() * 1f;
          float x5 = targetVec2.GetX() / 2f;
          float num1 = FastMath.Sqrt((float) ((double) x2 * (double) x2 + (double) x3 * (double) x3));
          float num2 = x2 / num1;
          float num3 = x3 / num1;
          float num4 = FastMath.Sqrt((float) ((double) x4 * (double) x4 + (double) x5 * (double) x5));
          float num5 = x4 / num4;
          float num6 = x5 / num4;
          float num7 = Math.Abs((straightNode1.width_ * 2 + straightNode2.width_ * 2) * 3.14f * check.arcAngle_ / 360f / 2f);
          float num8 = num7 / (float) check.dist_;
          for (int index8 = 0; index8 < check.dist_; index8 += 20)
          {
            float angle = Graph.Easing(0.0f, check.arcAngle_, (float) check.dist_, (float) index8, 0.0f);
            Matrix matrix = Matrix.RotateTemporary(angle, 0.0f, 0.0f);
            float px = check.arcVec1_.GetX();
            float py = check.arcVec1_.GetZ();
            matrix.MapPoints(ref px, ref py);
            float num9 = Graph.Easing((float) straightNode1.width_, (float) straightNode2.width_, (float) check.dist_, (float) index8, 0.0f) / 2f;
            float[] numArray = new float[5]
            {
              x1 + px * num9,
              z + py * num9,
              Graph.Easing(num2, num5, (float) check.dist_, (float) index8, 0.0f),
              Graph.Easing(num3, num6, (float) check.dist_, (float) index8, 0.0f),
              check.untilDist_ + (float) index8 + 10f
            };
            numArrayList.Add(numArray);
          }
        }
      }
      // These endpoint buffers are reused on every pass of the loop below.
      Vector3D[][] vs1 = new Vector3D[2][]
      {
        new Vector3D[2]{ new Vector3D(), new Vector3D() },
        new Vector3D[2]{ new Vector3D(), new Vector3D() }
      };
      Vector3D[] vecs = new Vector3D[2]
      {
        new Vector3D(),
        new Vector3D()
      };
      Vector3D n3 = new Vector3D();
      // Pairs each sample with the next one, the last wrapping to the first. Each sample gets a
      // segment reaching 200 units either side along its cross direction. Unassigned spots between
      // the two segments take the average distance of the pair.
      for (int index1 = 0; index1 < numArrayList.Count; ++index1)
      {
        float[] numArray1 = numArrayList[index1];
        float[] numArray2 = numArrayList[(index1 + 1) % numArrayList.Count];
        // The pair's midpoint, used for the sight-line test.
        float x2 = (float) (((double) numArray1[0] + (double) numArray2[0]) / 2.0);
        float z = (float) (((double) numArray1[1] + (double) numArray2[1]) / 2.0);
        Vector3D vector3D1 = vs1[0][0];
        Vector3D vector3D2 = vs1[0][1];
        Vector3D vector3D3 = vecs[0];
        Vector3D vector3D4 = vs1[1][0];
        Vector3D vector3D5 = vs1[1][1];
        Vector3D vector3D6 = vecs[1];
        vector3D3.Set(numArray1[2], 0.0f, numArray1[3]);
        vector3D1.Set(numArray1[0] - vector3D3.GetX() * 200f, 0.0f, numArray1[1] - vector3D3.GetZ() * 200f);
        vector3D2.Set(numArray1[0] + vector3D3.GetX() * 200f, 0.0f, numArray1[1] + vector3D3.GetZ() * 200f);
        vector3D6.Set(numArray2[2], 0.0f, numArray2[3]);
        vector3D4.Set(numArray2[0] - vector3D6.GetX() * 200f, 0.0f, numArray2[1] - vector3D6.GetZ() * 200f);
        vector3D5.Set(numArray2[0] + vector3D6.GetX() * 200f, 0.0f, numArray2[1] + vector3D6.GetZ() * 200f);
        vector3D3.Normalize();
        vector3D6.Normalize();
        float x3;
        // If the cross directions point opposite ways, the second one is reversed and its
        // endpoints are swapped, so both segments run the same way. The dot value is kept from
        // before the flip, and only its absolute value is used after.
        if ((x3 = KairoMath.DotProduct(vector3D3.GetX(), vector3D3.GetZ(), vector3D6.GetX(), vector3D6.GetZ())) < 0.0)
        {
          vector3D6 *= -1f;
          n3.Set(vector3D4);
          vector3D4.Set(vector3D5);
          vector3D5.Set(n3);
        }
        // Nearly parallel segments bound a quad. A spot must sit on different sides of the two
        // segments, and on different sides of the two lines joining their ends.
        if ((double) Math.Abs(x3) > 0.990000009536743)
        {
          vs[0] = vector3D1;
          vs[1] = vector3D2;
          vs[2] = vector3D4;
          vs[3] = vector3D5;
          Rect rect = this.GetRect(vs);
          AudienceSpot[] ret;
          // Queries the spatial index with the quad's bounding box, truncated to whole units.
          int range = this.bsp_.GetRange((float) (int) rect.x, (float) (int) rect.y, (float) (int) rect.width, (float) (int) rect.height, out ret);
          for (int index2 = 0; index2 < range; ++index2)
          {
            AudienceSpot audienceSpot = ret[index2];
            // Spots already given a position are skipped, so the first sample pair that covers a
            // spot wins.
            if (audienceSpot.position_ == -1 && (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D1.GetX(), vector3D1.GetZ(), vector3D2.GetX(), vector3D2.GetZ()) != (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D4.GetX(), vector3D4.GetZ(), vector3D5.GetX(), vector3D5.GetZ()) && (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D1.GetX(), vector3D1.GetZ(), vector3D4.GetX(), vector3D4.GetZ()) != (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D2.GetX(), vector3D2.GetZ(), vector3D5.GetX(), vector3D5.GetZ()))
            {
              AudienceChip chip = audienceSpot.chip_;
              // A spot with a SightLine is accepted only if the pair's midpoint lies on the facing
              // side of its DIRECT4 direction (dot product 0 or more).
              if (chip.SightLine != -1)
              {
                int[] direct4 = AppData.DIRECT4[chip.SightLine];
                if ((double) KairoMath.DotProduct(x2 - (float) audienceSpot.x_, z - (float) audienceSpot.y_, (float) direct4[0], (float) direct4[1]) < 0.0)
                  continue;
              }
              // Truncated mean of the two sample distances. For example, 100 and 121 give 110.
              audienceSpot.position_ = (int) ((double) numArray1[4] + ((double) numArray2[4] - (double) numArray1[4]) / 2.0);
            }
          }
        }
        else
        {
          // Non-parallel segments meet at a point, so the region is a wedge. It is limited to a
          // radius equal to the farthest of the four endpoints from that point.
          Vector3D crossLine = KairoMath.GetCrossLine(vector3D1, vector3D2, vector3D4, vector3D5);
          vs[0] = vector3D1;
          vs[1] = vector3D2;
          vs[2] = vector3D4;
          vs[3] = vector3D5;
          float x4 = 0.0f;
          for (int index2 = 0; index2 < vs.Length; ++index2)
          {
            float x5 = vs[index2].GetX() - crossLine.GetX();
            float x6 = vs[index2].GetZ() - crossLine.GetZ();
            // Keeps the largest squared distance, so the check below compares squares without a
            // square root.
            x4 = AppData.ClampMin(x4, (float) ((double) x5 * (double) x5 + (double) x6 * (double) x6));
          }
          Rect rect = this.GetRect(vs);
          AudienceSpot[] ret;
          int range = this.bsp_.GetRange((float) (int) rect.x, (float) (int) rect.y, (float) (int) rect.width, (float) (int) rect.height, out ret);
          for (int index2 = 0; index2 < range; ++index2)
          {
            AudienceSpot audienceSpot = ret[index2];
            if (audienceSpot.position_ == -1 && (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D1.GetX(), vector3D1.GetZ(), vector3D2.GetX(), vector3D2.GetZ()) != (double) KairoMath.GetLineSide((float) audienceSpot.x_, (float) audienceSpot.y_, vector3D4.GetX(), vector3D4.GetZ(), vector3D5.GetX(), vector3D5.GetZ()))
            {
              AudienceChip chip = audienceSpot.chip_;
              if (chip.SightLine != -1)
              {
                int[] direct4 = AppData.DIRECT4[chip.SightLine];
                if ((double) KairoMath.DotProduct(x2 - (float) audienceSpot.x_, z - (float) audienceSpot.y_, (float) direct4[0], (float) direct4[1]) < 0.0)
                  continue;
              }
              float x5 = (float) audienceSpot.x_ - crossLine.GetX();
              float x6 = (float) audienceSpot.y_ - crossLine.GetZ();
              if ((double) x5 * (double) x5 + (double) x6 * (double) x6 <= (double) x4)
                audienceSpot.position_ = (int) ((double) numArray1[4] + ((double) numArray2[4] - (double) numArray1[4]) / 2.0);
            }
          }
        }
      }
      // Capacity is summed even when no entry follows, so it is ready for Init.
      this.seatMax_ = 0;
      using (List<AudienceChip>.Enumerator enumerator = this.list_.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          AudienceChip current = enumerator.Current;
          this.seatMax_ += current.LevelMax;
        }
      }
      // Without an entry, Init does not run, and spots_ and updateSpots_ are not rebuilt.
      if (map.entry_ == null)
        return;
      this.Init(map);
    }

    private void Init(Map map)
    {
      EntryData entry = map.entry_;
      List<Group> list = new List<Group>();
      // Each of the two save slots adds its group when it is not -1.
      if (this.apdat_.save_.ints[25] != -1)
        list.Add(this.apdat_.groups_[this.apdat_.save_.ints[25]]);
      if (this.apdat_.save_.ints[27] != -1)
        list.Add(this.apdat_.groups_[this.apdat_.save_.ints[27]]);
      // The charm scale is eased from 150 to 900 over levels up to 9, with 80 more per level above
      // 9. For example, level 12 adds 240.
      int num1 = Graph.Easing(150, 900, 9, entry.level_, -30);
      if (entry.level_ > 9)
        num1 += (entry.level_ - 9) * 80;
      // The highest charm among the listed groups, or 0 when there are none.
      int num2 = 0;
      for (int index = 0; index < list.Count; ++index)
      {
        if (num2 < list[index].GetCharm(-1))
          num2 = list[index].GetCharm(-1);
      }
      // A fill percentage from 10 to 100, eased as the best charm rises toward the charm scale.
      float num3 = Graph.Easing(10, 100, num1, num2, 0);
      int num4 = 100;
      // Entry type sets a second percentage. Types 1 and 7 ease from 100 to 150 with circuit
      // progress, types 2 and 6 use 50, type 4 uses 0, and all others use 100.
      switch (entry.type_)
      {
        case 1:
        case 7:
          num4 = Graph.Easing(100, 150, entry.circuits_.Length, entry.nextCircuit_, 0);
          break;
        case 2:
        case 6:
          num4 = 50;
          break;
        case 4:
          num4 = 0;
          break;
      }
      // The per-lap attention unit is used for every spot below. Both seatMax_ and laps_ act as
      // divisors here. For example, 300 seats and 3 laps give 100, then 33.
      int num5 = 30000 / this.seatMax_;
      int num6 = num5 / map.laps_;
      // The headcount is compressed to one fifth above 150000 and again above 200000. For example,
      // level 10 at 100 percent gives 173500, which becomes 154700.
      this.audienceTotal_ = (3500 + entry.level_ * entry.level_ * 1700) * num4 / 100;
      if (this.audienceTotal_ > 150000)
        this.audienceTotal_ = 150000 + (this.audienceTotal_ - 150000) / 5;
      if (this.audienceTotal_ > 200000)
        this.audienceTotal_ = 200000 + (this.audienceTotal_ - 200000) / 5;
      // Sets up three groups: every non-child chip as a fill candidate, every non-child stand, and
      // those stands bucketed by current level 0 to 5. All levels are reset to 0 first.
      List<AudienceChip> audienceChipList = new List<AudienceChip>();
      List<AudienceChip> audienceChipList2 = new List<AudienceChip>();
      List<AudienceChip>[] audienceChipListArray = new List<AudienceChip>[6];
      for (int index = 0; index < audienceChipListArray.Length; ++index)
        audienceChipListArray[index] = new List<AudienceChip>();
      using (List<AudienceChip>.Enumerator enumerator = this.list_.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          AudienceChip current = enumerator.Current;
          current.Level = 0;
          if (!current.IsChild)
          {
            audienceChipList.Add(current);
            if (current.IsStand)
            {
              audienceChipList2.Add(current);
              audienceChipListArray[current.Level].Add(current);
            }
          }
        }
      }
      int[] numArray1 = new int[audienceChipList2.Count];
      // Seats to fill are capacity times both percentages. The 0.01 lifts a float result that
      // lands just below an integer before truncation. For example, 300 × 50% × 100% gives 150.
      int num7 = (int) (this.seatMax_ * num3 / 100f * num4 / 100f + 0.01f);
      // Picks random candidates until the seat budget runs out or no candidates remain. Chips that
      // reach LevelMax leave the candidate list.
      while (num7 > 0 && audienceChipList.Count > 0)
      {
        int index1 = Util.Random(audienceChipList.Count);
        AudienceChip audienceChip = audienceChipList[index1];
        if (audienceChip.IsStand)
        {
          // Walks level buckets 0 to 4. A bucket is chosen with twice its percentage share of all
          // stands, and bucket 4 is always chosen. For example, 3 of 10 stands gives a 60% chance.
          for (int index2 = 0; index2 < audienceChipListArray.Length - 1; ++index2)
          {
            List<AudienceChip> audienceChipList3 = audienceChipListArray[index2];
            int num8 = audienceChipList3.Count * 100 / audienceChipList2.Count;
            int num9 = num8 * 2;
            int num10 = index2 != audienceChipListArray.Length - 2 ? num9 : 100;
            if (Util.Random(100) < num10)
            {
              Util.ArrayInit(numArray1, 0);
              for (int index3 = 0; index3 < audienceChipList3.Count; ++index3)
                numArray1[index3] = audienceChipList3[index3].Priority;
              // Picks a stand in the bucket weighted by Priority. A result of -1 moves on to the
              // next bucket.
              int index4 = Util.RandomChoice(numArray1);
              if (index4 != -1)
              {
                AudienceChip audienceChip1 = audienceChipList3[index4];
                ChipModel model = audienceChip1.GetModel();
                int level = audienceChip1.Level;
                if (audienceChip1.Level == 0)
                {
                  // A first raise puts the stand at LevelMin or LevelMin + 1. Later raises add
                  // one, clamped to the stand's range.
                  audienceChip1.Level = audienceChip1.LevelMin + Util.Random(2);
                }
                else
                {
                  audienceChip1.Level = AppData.Clamp(audienceChip1.Level + 1, audienceChip1.LevelMin, audienceChip1.LevelMax);
                }
                // Mirrors the level onto the linked child. The budget then drops by the level gain
                // times the model's cell count. For example, raising a 2×2 model from 0 to 2 uses
                // 8.
                audienceChip1.Child.Level = audienceChip1.Level;
                num7 -= (audienceChip1.Level - level) * (model.GetWidthNum() * model.GetHeightNum());
                audienceChipList3.Remove(audienceChip1);
                // Moves the stand to the bucket for its new level. Levels must stay between 0 and
                // 5 to index the buckets.
                audienceChipListArray[audienceChip1.Level].Add(audienceChip1);
                if (audienceChip1.Level >= audienceChip1.LevelMax)
                  audienceChipList.Remove(audienceChip1);
                break;
              }
            }
          }
        }
        else
        {
          // Chips that are not stands take LevelMin, which is subtracted from the budget.
          audienceChip.Level = audienceChip.LevelMin;
          num7 -= audienceChipList[index1].Level;
          if (audienceChip.Level >= audienceChip.LevelMax)
            audienceChipList.Remove(audienceChip);
        }
      }
      // Non-child stands get a frame base of 10 when the current frame is below 3, otherwise 30.
      // The offset is 0 at level 0, otherwise 1 + (level - 1) × 2 plus 0 or 1. Level 2 gives 13 or
      // 14. Child stands share the parent's MapChip, so they need no frame of their own.
      using (List<AudienceChip>.Enumerator enumerator = this.list_.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          AudienceChip current = enumerator.Current;
          MapChip chip = current.GetChip();
          if (current.IsStand)
          {
            if (!current.IsChild)
            {
              int num8 = 0;
              if (current.Level > 0)
                num8 = 1 + (current.Level - 1) * 2 + Util.Random(2);
              if (chip.GetFrame() < 3)
                chip.SetFrame(10 + num8);
              else
                chip.SetFrame(30 + num8);
            }
          }
          else if (current.Level == 0)
            this.apdat_.mapRace_.Destruct(chip, false, false, false);
        }
      }
      this.spots_ = new List<AudienceSpot>();
      this.updateSpots_ = new List<AudienceSpot>();
      using (List<AudienceChip>.Enumerator enumerator = this.list_.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          AudienceChip current = enumerator.Current;
          MapChip chip = current.GetChip();
          if (current.IsStand)
          {
            // Recovers the offset from the frame: subtract 30 for frames of 30 and up, subtract 10
            // for frames of 10 and up, otherwise use 0. The offset picks a STAND_SPOTS row. Parent
            // spots read columns from 0 and child spots from 2, each scaled by the per-lap unit.
            int frame = chip.GetFrame();
            int num8 = frame < 30 ? (frame < 10 ? 0 : frame - 10) : frame - 30;
            int num9 = !current.IsChild ? 0 : 2;
            for (int index = 0; index < current.Spots.Length; ++index)
              current.Spots[index].attention_ = AudienceChip.STAND_SPOTS[num8][num9 + index] * num6;
          }
          else
          {
            // Non-stand spots get their level times the per-lap unit.
            for (int index = 0; index < current.Spots.Length; ++index)
              current.Spots[index].attention_ = current.Level * num6;
          }
          for (int index = 0; index < current.Spots.Length; ++index)
          {
            if (current.Spots[index].attention_ > 0)
              this.spots_.Add(current.Spots[index]);
          }
        }
      }
      // Drops spots that received no course position. Walking backwards keeps RemoveAt from
      // skipping entries.
      for (int index = this.spots_.Count - 1; index >= 0; --index)
      {
        if (this.spots_[index].position_ == -1)
          this.spots_.RemoveAt(index);
      }
      List<AudienceSpot> spots = this.spots_;
      if (AudienceManager.sa == null)
        AudienceManager.sa = new ArrayUtil.CompareMethod<AudienceSpot>(AudienceManager.sc);
      // Sorts the spots into ascending course position.
      ArrayUtil.QuickSort<AudienceSpot>((IList<AudienceSpot>) spots, AudienceManager.sa, (ArrayUtil.ChangeMethod) null);
    }

    /// <summary>
    /// Counts down every spot that recently reacted. A speech id clears after 40 ticks. Each
    /// group's success and failure waits drop by one, never below 0. A spot leaves the list once it
    /// has no speech id and any group's wait has run out. The reverse walk keeps removal safe.
    /// </summary>
    public void Update()
    {
      for (int index = this.updateSpots_.Count - 1; index >= 0; --index)
      {
        AudienceSpot updateSpot = this.updateSpots_[index];
        if (updateSpot.fukiId_ != -1)
        {
          if (++updateSpot.fukiFrame_ > 40)
          {
            updateSpot.fukiId_ = -1;
            updateSpot.fukiFrame_ = 0;
          }
        }
        for (int champIndex = 0; champIndex < updateSpot.succeedWait_.Length; ++champIndex)
        {
          updateSpot.succeedWait_[champIndex] = AppData.ClampMin(updateSpot.succeedWait_[champIndex] - 1, 0);
          updateSpot.failedWait_[champIndex] = AppData.ClampMin(updateSpot.failedWait_[champIndex] - 1, 0);
          if (updateSpot.fukiId_ == -1 && updateSpot.GetWait(champIndex) <= 0)
          {
            this.updateSpots_.RemoveAt(index);
            break;
          }
        }
      }
    }

    public void Attention(Human car, bool focus)
    {
      int id = car.group_.id_;
      // A car counts as boosting when aura or nitro is active. flag2 is true only on the call
      // where boosting starts.
      bool flag1 = car.CheckAura() || car.CheckNitro();
      bool flag2 = false;
      if (this.lastBoost_[id] != flag1 && flag1)
        flag2 = true;
      this.lastBoost_[id] = flag1;
      // Look-ahead distance: 130 by default, 60, 90 or 150 on straights with certain rotate_
      // values, and 40 on corners.
      int num1 = 130;
      if (this.apdat_.mapRace_.course_[car.GetThisSection()].GetNodeType() == 0)
      {
        int rotate = (this.apdat_.mapRace_.course_[car.GetThisSection()] as StraightNode).rotate_;
        if (rotate == 2 || rotate == 4)
          num1 = 60;
        if (rotate == 5 || rotate == 1)
          num1 = 90;
        if (rotate == 6)
          num1 = 150;
      }
      else
        num1 = 40;
      int speck = car.car_.GetSpeck(9, true, true);
      int skillValue = car.GetSkillValue(SkillData.Script.Audience);
      // Rank factor eased from 200 down to 100 across the number of racers.
      int num2 = Graph.Easing(200, 100, this.apdat_.mapRace_.racers_.Count, car.rank_, 0);
      int num3 = 0;
      // The window end is the car's attention position plus the look-ahead, wrapped to the course
      // length.
      float num4 = (car.attentionPosition_ + (float) num1) % this.apdat_.mapRace_.totalDistance_;
      // The first call only records the window end, because a NaN last position means there is no
      // earlier window yet.
      if (!float.IsNaN(car.lastAttentionPosition_))
      {
        // When boosting starts, the window start is pulled back 120 units, wrapping below 0. Spots
        // in that span lose their failure cooldown for this group, so they get another roll.
        if (flag2)
        {
          car.lastAttentionPosition_ -= 120f;
          if ((double) car.lastAttentionPosition_ < 0.0)
            car.lastAttentionPosition_ += this.apdat_.mapRace_.totalDistance_;
          for (int index = 0; index < this.spots_.Count; ++index)
          {
            AudienceSpot spot = this.spots_[index];
            if (spot.position_ != -1 && spot.attention_ > 0 && spot.failedWait_[id] > 0 && this.CheckPass(spot, car.lastAttentionPosition_, num4))
              spot.failedWait_[id] = 0;
          }
        }
        for (int index = 0; index < this.spots_.Count; ++index)
        {
          AudienceSpot spot1 = this.spots_[index];
          // A spot is eligible when it has a position, positive attention, and no remaining wait
          // for this group.
          if (spot1.position_ != -1 && spot1.attention_ > 0 && spot1.GetWait(id) <= 0)
          {
            AudienceChip chip = spot1.chip_;
            MapChip mapChip = chip.GetChip();
            // The spot's MapChip must still be the first layer at its own cell.
            if ((object) mapChip == (object) this.apdat_.mapRace_.mapchips_[mapChip.GetYi()][mapChip.GetXi()][0])
            {
              bool flag3 = this.CheckPass(spot1, car.lastAttentionPosition_, num4);
              if (flag3)
              {
                // Even a passed spot is ignored if it is more than 180 units from the car on
                // either axis.
                if ((double) Math.Abs(spot1.x_ - car.x_) > 180.0 || (double) Math.Abs(spot1.y_ - car.y_) > 180.0)
                  flag3 = false;
              }
              if (flag3)
              {
                this.updateSpots_.Add(spot1);
                // Success chance is progress eased from 10 to 20, times the rank factor, plus 10
                // on last spurt, 50 when boosting, and 30 for non-stands. For example, 15 × 150%
                // gives 22, then 72 with a boost.
                int num5 = (int) Graph.Easing(10f, 20f, car.GetTotalLapsDistance(), car.movingTotalPosition_, 0.0f);
                int num6 = num5 * num2 / 100;
                if (car.lastSpurt_)
                  num6 += 10;
                if (flag1)
                  num6 += 50;
                if (!chip.IsStand)
                  num6 += 30;
                if (Util.Random(100) >= num6)
                {
                  // A failed roll blocks this group at the spot for 200 updates.
                  spot1.failedWait_[id] = 200;
                }
                else
                {
                  switch (Util.Random(5))
                  {
                    case 0:
                      spot1.SetFukidashi(49);
                      break;
                    case 1:
                      spot1.SetFukidashi(50);
                      break;
                    case 2:
                      spot1.SetFukidashi(52);
                      break;
                    case 3:
                      spot1.SetFukidashi(53);
                      break;
                    case 4:
                      spot1.SetFukidashi(54);
                      break;
                  }
                  // A success shows one of five speech ids, awards attention, and blocks the spot
                  // for this group for 200 updates.
                  this.AddAttention(car, focus, spot1.x_, spot1.y_, spot1.h_, spot1);
                  spot1.succeedWait_[id] = 200;
                  ++num3;
                }
              }
            }
          }
        }
      }
      // The next call's window starts where this one ended.
      car.lastAttentionPosition_ = num4;
      if (num3 <= 0 || !focus)
        return;
      // Plays the cheer sound once per call, only for a focused car that got at least one success.
      this.apdat_.frmRace_.PlaySe(51, (Human) null);
    }

    /// <summary>
    /// True when the position lies in the window (begin, end]. When the window wraps past the
    /// finish, it must span less than half the course, and the position must be after begin or at
    /// or before end. For example, on a 1000-unit course, begin 950 and end 30 span 80, so a spot
    /// at 10 passes.
    /// </summary>
    private bool CheckPass(AudienceSpot spot, float begin, float end)
    {
      if ((double) begin < (double) spot.position_ && (double) spot.position_ <= (double) end)
        return true;
      return (double) begin > (double) end && (double) this.apdat_.mapRace_.totalDistance_ - (double) begin + (double) end < (double) this.apdat_.mapRace_.totalDistance_ / 2.0 && ((double) spot.position_ > (double) begin || (double) spot.position_ <= (double) end);
    }

    /// <summary>
    /// Only home-team cars earn attention. Spot attention is scaled by the car's stat 9 percentage,
    /// then raised by the Audience skill percentage. The leftover hundredths become a chance of one
    /// more hundred before dividing by 100. The result is always at least 1 point.
    /// </summary>
    public void AddAttention(Human car, bool focus, float x, float y, float h, AudienceSpot spot)
    {
      if (car.team_ != Human.TEAM.HOME)
        return;
      Group group = this.apdat_.groups_[car.driver_.GetGroup()];
      int speck = car.car_.GetSpeck(9, true, true);
      int skillValue = car.GetSkillValue(SkillData.Script.Audience);
      int num1 = spot.attention_;
      // For example, attention 150 at stat 120 gives 180, and 10% skill gives 198. A 98% chance
      // lifts it to 298, for 2 points, otherwise 1.
      int num2 = num1 * speck / 100;
      int num3 = num2 + num2 * skillValue / 100;
      if (Util.Random(100) < num3 % 100)
        num3 += 100;
      int num4 = num3 / 100;
      int x1 = AppData.ClampMin(num4, 1);
      // The effect count is capped at the point total. It stays at least 1, so the stagger step
      // below, min(10 / count, 2), never divides by zero.
      int num5 = AppData.ClampMax(spot.attention_ + (x1 - spot.attention_) / 2, x1);
      int num6 = AppData.ClampMax(10 / num5, 2);
      if (focus)
      {
        AttentionEffect[] attentionEffectArray = new AttentionEffect[num5];
        for (int index = 0; index < attentionEffectArray.Length; ++index)
        {
          // Each effect starts 20 above the spot with random jitter. Its launch angle ranges from
          // -15 to 14 and its speed from 5 to 9, and half the car's last velocity is added.
          // Negative start frames stagger the effects in order. Each effect holds 1 point.
          AttentionEffect attentionEffect = attentionEffectArray[index] = new AttentionEffect(x, y, h + 20f, 0.0f, 0.0f, 0.0f);
          attentionEffect.X += (float) -10 + (float) Util.Random(20);
          attentionEffect.Y += (float) -5 + (float) Util.Random(10);
          int num7 = Util.Random(30) - 15;
          float num8 = (float) (5 + Util.Random(5));
          attentionEffect.Vh = FastMath.Cos((float) num7) * num8;
          attentionEffect.Vx = FastMath.Sin((float) num7) * num8;
          attentionEffect.Frame = -1 - index * num6;
          attentionEffect.Car = car;
          attentionEffect.Points = 1;
          --x1;
          attentionEffect.Vx += car.oldVX_ / 2f;
          attentionEffect.Vy += car.oldVY_ / 2f;
        }
        // Hands out the leftover points one per effect per round, choosing effects at random
        // without repeats within a round.
        while (x1 > 0)
        {
          List<AttentionEffect> attentionEffectList = new List<AttentionEffect>((IEnumerable<AttentionEffect>) attentionEffectArray);
          for (; x1 > 0 && attentionEffectList.Count > 0; --x1)
          {
            int index = Util.Random(attentionEffectList.Count);
            ++attentionEffectList[index].Points;
            attentionEffectList.RemoveAt(index);
          }
        }
        for (int index = 0; index < attentionEffectArray.Length; ++index)
        {
          // Effect size grows with points: 3 or more gives size 1, 6 or more size 2, and 9 or more
          // size 3.
          if (attentionEffectArray[index].Points >= 9)
            attentionEffectArray[index].Size = 3;
          else if (attentionEffectArray[index].Points >= 6)
            attentionEffectArray[index].Size = 2;
          else if (attentionEffectArray[index].Points >= 3)
            attentionEffectArray[index].Size = 1;
          this.apdat_.frmRace_.attentionEffects_.Add(attentionEffectArray[index]);
        }
      }
      else
        car.attention_ += x1;
    }

    /// <summary>
    /// Axis-aligned bounds of the vertices on the x/z plane. Z maps to the rectangle's y.
    /// </summary>
    private Rect GetRect(Vector3D[] vertices)
    {
      float a1 = float.MaxValue;
      float a2 = float.MaxValue;
      float a3 = float.MinValue;
      float a4 = float.MinValue;
      for (int index = 0; index < vertices.Length; ++index)
      {
        if ((double) vertices[index].x_ < (double) a1)
          a1 = vertices[index].x_;
        if ((double) vertices[index].z_ < (double) a2)
          a2 = vertices[index].z_;
        if ((double) vertices[index].x_ > (double) a3)
          a3 = vertices[index].x_;
        if ((double) vertices[index].z_ > (double) a4)
          a4 = vertices[index].z_;
      }
      return new Rect(a1, a2, a3 - a1, a4 - a2);
    }

    /// <summary>
    /// Subtracting as long avoids int overflow. The result orders spots by ascending position.
    /// </summary>
    private static long sc(AudienceSpot spot1, AudienceSpot spot2)
    {
      return (long) spot1.position_ - (long) spot2.position_;
    }
  }
}
