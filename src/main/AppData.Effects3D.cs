/*
 * Spawns, ages and queues for drawing short-lived effects, each kept as an int record in objects_
 * whose slot 0 is a type code, slots 1 to 3 are x, y and height, slot 4 is a frame counter and
 * later slots hold velocities or extra values. The AddEffect methods fill a record from
 * AddEffect3D, UpdateEffect3D advances and retires records once per tick, and DrawEffect3D turns
 * the survivors into InsertGameObject calls. It also ranks compatibility values, finds which group
 * is working on a car or part, and keeps an error log. Collected-item tables are packed into and
 * unpacked from sysSave_.bins[1].
 */
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.math;
using data;
using game;
using game.map;
using kairo.unity;
using java.lang;
using java.io;
using java.util;
namespace main{
public partial class AppData : kairo.unity.ui.SaveRecorder
{
	/// <summary>
	/// Stores x and y unscaled, unlike most effects, because the type 6 branch of DrawEffect3D uses
	/// slots 1 and 2 directly as pixels.
	/// </summary>
	public void AddEffectDestructBuild(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 6;
		obj[1] = x;
		obj[2] = y;
		obj[3] = 0;
		obj[4] = 0;
	}

	/// <summary>
	/// Position and velocity are stored times 100 as fixed point, so 1.5f for vx becomes 150 and
	/// later ticks can damp it with integer math.
	/// </summary>
	public void AddEffectBlackSmoke(int x, int y, int h, float vx, float vy, float vh)
	{
		int[] obj = AddEffect3D();
		obj[0] = 1;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = (h * 100);
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
		obj[7] = ((int)(vh * 100f));
	}

	public void AddEffectSmoke(int x, int y, int h, float vx, float vy, float vh)
	{
		int[] obj = AddEffect3D();
		obj[0] = 5;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = (h * 100);
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
		obj[7] = ((int)(vh * 100f));
	}

	/// <summary>
	/// Slot 8 takes a direction and slot 9 takes index, which DrawEffect3D uses to pick a sprite
	/// set and which side of the path the puff drifts to.
	/// </summary>
	public void AddEffectDriftSmoke(int x, int y, int h, float vx, float vy, float vh, int dir, int index)
	{
		int[] obj = AddEffect3D();
		obj[0] = 7;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = (h * 100);
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
		obj[7] = ((int)(vh * 100f));
		obj[8] = dir;
		obj[9] = index;
	}

	/// <summary>
	/// Slot 8 holds the tire value, which DrawEffect3D adds to 1 to choose the sprite frame.
	/// </summary>
	public void AddEffectTire(int x, int y, int h, int tire, float vx, float vy, float vh)
	{
		int[] obj = AddEffect3D();
		obj[0] = 3;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = (h * 100);
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
		obj[7] = ((int)(vh * 100f));
		obj[8] = tire;
	}

	/// <summary>
	/// Coordinates are stored unscaled, and wait in slot 5 counts down before the animation starts,
	/// so a caller can stagger several of these.
	/// </summary>
	public void AddEffectRepair(int x, int y, int h, int frame = 0, int wait = 0)
	{
		int[] obj = AddEffect3D();
		obj[0] = 4;
		obj[1] = x;
		obj[2] = y;
		obj[3] = h;
		obj[4] = frame;
		obj[5] = wait;
	}

	public void AddEffectNitroBoost(int x, int y, int h, float vx, float vy, float vh, int dir)
	{
		int[] obj = AddEffect3D();
		obj[0] = 8;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = (h * 100);
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
		obj[7] = ((int)(vh * 100f));
		obj[8] = dir;
	}

	/// <summary>
	/// Slot 5 is a wait countdown of zero, so the splash animates from the first tick.
	/// </summary>
	public void AddEffectSplashWater(int x, int y, int frame = 0)
	{
		int[] obj = AddEffect3D();
		obj[0] = 9;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = frame;
		obj[5] = 0;
	}

	public void AddEffectSplashMagam(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 10;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashEarth(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 11;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashIce(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 12;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashSnow(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 13;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashSand(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 14;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashRanch(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 15;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	public void AddEffectSplashSandGrain(int x, int y)
	{
		int[] obj = AddEffect3D();
		obj[0] = 16;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = 0;
	}

	/// <summary>
	/// Slot 5 holds depth rather than a countdown; DrawEffect3D passes it straight through as the
	/// fourth InsertGameObject argument.
	/// </summary>
	public void AddEffectRipple(int x, int y, int depth, int frame = 0)
	{
		int[] obj = AddEffect3D();
		obj[0] = 17;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = frame;
		obj[5] = depth;
	}

	public void AddEffectMagma(int x, int y, int depth, int frame = 0)
	{
		int[] obj = AddEffect3D();
		obj[0] = 18;
		obj[1] = (x * 100);
		obj[2] = (y * 100);
		obj[3] = 0;
		obj[4] = frame;
		obj[5] = depth;
	}

	/// <summary>
	/// No position is stored; DrawEffect3D looks up chara through SearchHuman on every draw, so the
	/// effect stays on the character as it moves.
	/// </summary>
	public void AddEffectHeal(int chara)
	{
		int[] obj = AddEffect3D();
		obj[0] = 19;
		obj[1] = 0;
		obj[2] = 0;
		obj[3] = 0;
		obj[4] = 0;
		obj[5] = chara;
	}

	/// <summary>
	/// The frame counter starts at -2, and since removal tests slot 4 divided by 2, the smoke lives
	/// two ticks longer than one starting at 0.
	/// </summary>
	public void AddEffectSLSmoke(float x, float y, float h, float vx, float vy)
	{
		int[] obj = AddEffect3D();
		obj[0] = 20;
		obj[1] = ((int)(x * 100f));
		obj[2] = ((int)(y * 100f));
		obj[3] = ((int)(h * 100f));
		obj[4] = -2;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
	}

	public void AddEffectHit(float x, float y, float h, float vx, float vy)
	{
		int[] obj = AddEffect3D();
		obj[0] = 21;
		obj[1] = ((int)(x * 100f));
		obj[2] = ((int)(y * 100f));
		obj[3] = ((int)(h * 100f));
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
	}

	public void AddEffectLocusSmoke(float x, float y, float h, float vx, float vy)
	{
		int[] obj = AddEffect3D();
		obj[0] = 22;
		obj[1] = ((int)(x * 100f));
		obj[2] = ((int)(y * 100f));
		obj[3] = ((int)(h * 100f));
		obj[4] = 0;
		obj[5] = ((int)(vx * 100f));
		obj[6] = ((int)(vy * 100f));
	}

	public void AddEffectBomb(float x, float y, float h)
	{
		int[] obj = AddEffect3D();
		obj[0] = 23;
		obj[1] = ((int)(x * 100f));
		obj[2] = ((int)(y * 100f));
		obj[3] = ((int)(h * 100f));
		obj[4] = 0;
	}

	/// <summary>
	/// Walks the list from the end so that RemoveEffect3D(i) never shifts a record that is still to
	/// be visited. Most types stop after their own branch; the rest fall through to the EFF3DSPLASH
	/// table lookup.
	/// </summary>
	public void UpdateEffect3D()
	{
		for (int i = objects_.Count - 1; i >= 0; i--)
		{
			int[] ef = System.Linq.Enumerable.ElementAt(objects_, i);
			if (ef[0] == 0)
			{
				ef[4]++;
				if (ef[4] >= resRace_.seb[6].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 1)
			{
				ef[1] += ef[5];
				ef[2] += ef[6];
				ef[3] += ef[7];
				// Horizontal speed is cut to 75 percent with integer division each tick, so 150
				// becomes 112 and then 84 and ends at 0; height speed in slot 7 is never damped.
				ef[5] = ef[5] * 75 / 100;
				ef[6] = ef[6] * 75 / 100;
				ef[4]++;
				// Slot 4 divided by 2 is the sprite frame, so the sprite advances every second
				// tick; a sprite of 8 frames is removed when slot 4 reaches 16.
				if (ef[4] / 2 >= resCom_.seb[47].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 5)
			{
				ef[1] += ef[5];
				ef[2] += ef[6];
				ef[3] += ef[7];
				ef[5] = ef[5] * 75 / 100;
				ef[6] = ef[6] * 75 / 100;
				ef[4]++;
				if (ef[4] / 2 >= resRace_.seb[19].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 3)
			{
				ef[1] += ef[5];
				ef[2] += ef[6];
				ef[3] += ef[7];
				// Subtracts 200 from height speed each tick, so the tire piece rises and falls
				// along an arc and is removed after a fixed 12 ticks.
				ef[7] -= 200;
				ef[4]++;
				if (ef[4] >= 12)
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 4)
			{
				// Slot 5 is a delay; the frame counter does not move until it has counted down to
				// zero.
				if (ef[5] > 0)
				{
					ef[5]--;
				}
				else
				{
					ef[4]++;
					if (ef[4] / 2 >= resGame_.seb[32].GetMaxFrame())
					{
						RemoveEffect3D(i);
					}
				}
				continue;
			}
			if (ef[0] == 6)
			{
				ef[4]++;
				if (ef[4] >= resGame_.seb[55].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 7)
			{
				ef[1] += ef[5];
				ef[2] += ef[6];
				ef[3] += ef[7];
				// Drift smoke keeps 95 percent of its speed per tick, so it slides further than
				// the 75 percent smokes before its fixed 18-tick life ends.
				ef[5] = ef[5] * 95 / 100;
				ef[6] = ef[6] * 95 / 100;
				ef[4]++;
				if (ef[4] >= 18)
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 8)
			{
				ef[1] += ef[5];
				ef[2] += ef[6];
				ef[3] += ef[7];
				ef[5] = ef[5] * 80 / 100;
				ef[6] = ef[6] * 80 / 100;
				ef[4]++;
				if (ef[4] >= 6)
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 19)
			{
				ef[4]++;
				if (ef[4] >= resGame_.seb[108].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 20)
			{
				ef[4]++;
				ef[1] += ef[5];
				ef[2] += ef[6];
				// Rises by one unit each tick at a fixed rate, not from stored height speed.
				ef[3] += 100;
				ef[5] = ef[5] * 90 / 100;
				ef[6] = ef[6] * 90 / 100;
				if (ef[4] / 2 >= resRace_.seb[79].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 21)
			{
				ef[4]++;
				ef[1] += ef[5];
				ef[2] += ef[6];
				if (ef[4] / 2 >= resRace_.seb[80].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 22)
			{
				ef[4]++;
				ef[1] += ef[5];
				ef[2] += ef[6];
				if (ef[4] / 2 >= resRace_.seb[83].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			if (ef[0] == 23)
			{
				ef[4]++;
				ef[1] += ef[5];
				ef[2] += ef[6];
				if (ef[4] / 2 >= resCom_.seb[54].GetMaxFrame())
				{
					RemoveEffect3D(i);
				}
				continue;
			}
			// Any type with an entry other than -1 in EFF3DSPLASH uses that entry as its sprite
			// index and treats slot 5 as a countdown before animating.
			if (EFF3DSPLASH[ef[0]] != -1)
			{
				if (ef[5] > 0)
				{
					ef[5]--;
				}
				else
				{
					ef[4]++;
					if (ef[4] / 2 >= resRace_.seb[EFF3DSPLASH[ef[0]]].GetMaxFrame())
					{
						RemoveEffect3D(i);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs after UpdateEffect3D each frame and queues every visible record through
	/// InsertGameObject. Screen y is ground y minus height, so a raised effect is drawn higher up.
	/// The fourth argument comes from ground y, so the value given for a lifted puff stays tied to
	/// where it sits on the ground.
	/// </summary>
	public void DrawEffect3D(int camX, int camY, int[] clip)
	{
		for (int i = 0; i < objects_.Count; i++)
		{
			int[] ef = System.Linq.Enumerable.ElementAt(objects_, i);
			if (ef[0] == 0)
			{
				if (ef[4] < 0)
				{
					continue;
				}
				// For this type and types 1, 3, 4 and 6, the camera offset is applied only for the
				// clip test against clip, and world coordinates are passed on; other types pass
				// coordinates that already have the camera subtracted.
				int[] re = GetBRectSeb(resRace_.seb[6], ef[1] - camX, ef[2] - camY, ef[4]);
				if (!KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], re[0], re[1], re[2], re[3]))
				{
					continue;
				}
				InsertGameObject(0, 4, 0, (ef[2] + 30) * 500, 6, ef[4], ef[1], ef[2] - ef[3], 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 1)
			{
				int fno = ef[4] / 2;
				int x = ef[1] / 100;
				int y = (ef[2] - ef[3]) / 100;
				int h = (ef[2] / 100 + 6) * 500;
				int[] re = GetBRectSeb(resCom_.seb[47], x - camX, y - camY, fno);
				if (!KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], re[0], re[1], re[2], re[3]))
				{
					continue;
				}
				InsertGameObject(0, 6, 0, h, 47, fno, x, y, 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 5)
			{
				int fno = ef[4] / 2;
				// This branch has no clip test, so every type 5 record is queued whether or not it
				// is on screen.
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int h = (ef[2] / 100 + 6) * 500;
				InsertGameObject(0, 4, 0, h, 19, fno, x, y, 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 3)
			{
				int fno = 1 + ef[8];
				int x = ef[1] / 100;
				int y = (ef[2] - ef[3]) / 100;
				int h = (ef[2] / 100 + 7) * 500;
				int[] re = GetBRectSeb(resCom_.seb[55], x - camX, y - camY, fno);
				if (!KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], re[0], re[1], re[2], re[3]))
				{
					continue;
				}
				InsertGameObject(0, 6, 0, h, 55, fno, x, y, 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 4)
			{
				if (ef[5] > 0)
				{
					continue;
				}
				int fno = ef[4] / 2;
				int x = ef[1];
				int y = ef[2] - ef[3];
				int h = (ef[2] + 7) * 500;
				int[] re = GetBRectSeb(resGame_.seb[32], x - camX, y - camY, fno);
				if (!KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], re[0], re[1], re[2], re[3]))
				{
					continue;
				}
				InsertGameObject(0, 5, 0, h, 32, fno, x, y, 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 6)
			{
				if (ef[4] < 0)
				{
					continue;
				}
				int[] re = GetBRectSeb(resGame_.seb[55], ef[1] - camX, ef[2] - camY, ef[4]);
				if (!KairoMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], re[0], re[1], re[2], re[3]))
				{
					continue;
				}
				InsertGameObject(0, 5, 0, (ef[2] + 30) * 500, 55, ef[4], ef[1], ef[2] - ef[3], 0, -1, -1, null);
				continue;
			}
			if (ef[0] == 7)
			{
				// The frame is capped at 5 even though the record lives 18 ticks, so the last
				// frame holds until removal.
				int fno = ClampMax(ef[4] / 2, 5);
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int h = (ef[2] / 100 - camY) * 500;
				int dir = ef[8];
				// The offset vector is the ROTATE8VECTOR entry two steps ahead of the stored
				// direction, wrapped by the table length.
				float[] v = ROTATE8VECTOR[(dir + 2) % ROTATE8VECTOR.Length];
				int b = 0;
				int readyno = -1;
				// Directions 0 to 2 and 4 to 6 mirror each other into b values 1 to 3 with sprite
				// 37 or 38, while directions 3 and 7 leave readyno at -1 and fall back to 37 plus
				// index.
				if (dir == 7)
				{
					b = 0;
				}
				if (dir == 0)
				{
					b = 1;
					readyno = 37;
				}
				if (dir == 1)
				{
					b = 2;
					readyno = 37;
				}
				if (dir == 2)
				{
					b = 3;
					readyno = 37;
				}
				if (dir == 3)
				{
					b = 4;
				}
				if (dir == 4)
				{
					b = 3;
					readyno = 38;
				}
				if (dir == 5)
				{
					b = 2;
					readyno = 38;
				}
				if (dir == 6)
				{
					b = 1;
					readyno = 38;
				}
				int eno = readyno;
				if (eno == -1)
				{
					eno = 37 + ef[9];
				}
				// index 0 gives a negative distance and index 1 a positive one, so paired puffs
				// spread to opposite sides; with index 1 and slot 4 at 6, dis is 1 times (3 + 4) =
				// 7.
				int dis = ((ef[9] * 2) - 1) * ((ef[4] / 2) + 4);
				int x2 = (int)(x + v[0] * dis);
				int y2 = (int)(y + v[1] * dis);
				int sv = (int)(h + v[1] * dis * 500);
				int b2 = Graph.Easing(255, 0, 18, ef[4], -80);
				// The frame passed is b times 10 plus fno, so b 3 and fno 2 select frame 32; b2
				// comes from Graph.Easing given 255 and 0 with the 18-tick life as its span.
				InsertGameObject(0, 4, 0, sv, eno, b * 10 + fno, x2, y2, 0, -1, b2, null);
				continue;
			}
			if (ef[0] == 8)
			{
				int dir2 = ef[8];
				// The third value of the NITROBOOST entry for this direction shifts the value
				// passed as the fourth argument.
				int[] vec = game.Car.NITROBOOST[dir2];
				// Starts at frame 3 and is capped at 8, though the record is removed after 6
				// ticks.
				int fno3 = ClampMax(3 + ef[4], 8);
				int x3 = ef[1] / 100 - camX;
				int y3 = (ef[2] - ef[3]) / 100 - camY;
				int h2 = (ef[2] / 100 - camY + vec[2] + 30) * 500;
				int maxframe = 6;
				int h3 = Graph.Easing(255, 0, maxframe, ef[4], -80);
				// The angle from the direction vector, with y negated and 180 subtracted, goes in
				// the slot other types use for the sprite index.
				int ang = (int)KairoMath.VecToAngle(ROTATE8VECTOR[dir2][0], -ROTATE8VECTOR[dir2][1]) - 180;
				InsertGameObject(0, 24, 0, h2, ang, fno3, x3, y3, 0, -1, h3, null);
				continue;
			}
			if (EFF3DSPLASH[ef[0]] != -1)
			{
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int sv = ef[2] / 100 * 500;
				MapChip mc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				// Map chip x and y index and layer are packed into one int in the returned
				// record's slot 11; Xi 3, Yi 5 and layer 2 give 3145728 + 5120 + 2 = 3150850.
				InsertGameObject(0, 4, 0, sv, EFF3DSPLASH[ef[0]], fno, x, y, 0, -1, -1, null)[11] = (((mc.GetXi() << 20) | (mc.GetYi() << 10)) | mc.GetLayer());
			}
			else if (ef[0] == 17)
			{
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int sv = ef[5];
				MapChip mc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				InsertGameObject(0, 4, 0, sv, 51, fno, x, y, 0, -1, -1, null)[11] = (((mc.GetXi() << 20) | (mc.GetYi() << 10)) | mc.GetLayer());
			}
			else if (ef[0] == 18)
			{
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int sv = ef[5];
				MapChip mc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				InsertGameObject(0, 4, 0, sv, 56, fno, x, y, 0, -1, -1, null)[11] = (((mc.GetXi() << 20) | (mc.GetYi() << 10)) | mc.GetLayer());
			}
			else if (ef[0] == 19)
			{
				// Position is read from the character on every draw; slot 4 is the frame as is,
				// without the halving used by the other types.
				Human ch = SearchHuman(ef[5]);
				InsertGameObject(0, 5, 0, (int)(ch.y_ + 1f) * 500, 108, ef[4], (int)ch.x_, (int)ch.y_, 0, -1, -1, null);
			}
			else if (ef[0] == 21)
			{
				if (ef[4] < 0)
				{
					continue;
				}
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int h = (ef[2] / 100 + 10) * 500;
				MapChip mcc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				int[] go = InsertGameObject(0, 4, 0, h, 80, fno, x, y, 0, -1, -1, null);
				// Slot 11 is set only when a map chip was found at the effect's ground position.
				if (mcc != null)
				{
					go[11] = (((mcc.GetXi() << 20) | (mcc.GetYi() << 10)) | mcc.GetLayer());
				}
			}
			else if (ef[0] == 22)
			{
				if (ef[4] < 0)
				{
					continue;
				}
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int h = (ef[2] / 100 + 10) * 500;
				MapChip mcc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				int[] go = InsertGameObject(0, 4, 0, h, 83, fno, x, y, 0, -1, -1, null);
				if (mcc != null)
				{
					go[11] = (((mcc.GetXi() << 20) | (mcc.GetYi() << 10)) | mcc.GetLayer());
				}
			}
			else if (ef[0] == 23)
			{
				if (ef[4] < 0)
				{
					continue;
				}
				int fno = ef[4] / 2;
				int x = ef[1] / 100 - camX;
				int y = (ef[2] - ef[3]) / 100 - camY;
				int h = (ef[2] / 100 + 10) * 500;
				MapChip mcc = mapRace_.GetMapChip(ef[1] / 100, ef[2] / 100, true);
				int[] go = InsertGameObject(0, 6, 0, h, 54, fno, x, y, 0, -1, -1, null);
				if (mcc != null)
				{
					go[11] = (((mcc.GetXi() << 20) | (mcc.GetYi() << 10)) | mcc.GetLayer());
				}
			}
		}
	}

	/// <summary>
	/// Maps a compatibility value to one of five ranks with thresholds 70, 100, 115 and 130; for
	/// example 99 gives 1, 100 gives 2 and anything from 130 up gives 4.
	/// </summary>
	public int GetCompatiRank(int v)
	{
		if (v < 70)
		{
			return 0;
		}
		if (v < 100)
		{
			return 1;
		}
		if (v < 115)
		{
			return 2;
		}
		if (v < 130)
		{
			return 3;
		}
		return 4;
	}

	/// <summary>
	/// Returns the index of the first group whose mecWork_ is 5 and whose mecParts_ equals parts,
	/// or -1 when no group matches.
	/// </summary>
	public int GetTunePartsGroup(int parts)
	{
		for (int i = 0; i < groups_.Length; i++)
		{
			game.Group gr = groups_[i];
			if (gr.mecWork_ == 5 && gr.mecParts_ == parts)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Same search as GetTunePartsGroup but for mecWork_ 4 and mecCar_, returning -1 when nothing
	/// matches.
	/// </summary>
	public int GetTuneCarGroup(int car)
	{
		for (int i = 0; i < groups_.Length; i++)
		{
			game.Group gr = groups_[i];
			if (gr.mecWork_ == 4 && gr.mecCar_ == car)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The car's state_ decides which work code and link must match. State 6 matches through the
	/// car held in mecData_, and states 4, 1 and 0 match through car_ with work codes 6, 1 and 3.
	/// Cars are compared by reference, and the first matching group wins.
	/// </summary>
	public int GetWorkCarGroup(game.Car car)
	{
		for (int i = 0; i < groups_.Length; i++)
		{
			game.Group gr = groups_[i];
			if (car.state_ == 6 && gr.mecWork_ == 7 && gr.mecData_.Get<game.Car>() == car)
			{
				return i;
			}
			if (car.state_ == 4 && gr.mecWork_ == 6 && gr.car_ == car)
			{
				return i;
			}
			if (car.state_ == 1 && gr.mecWork_ == 1 && gr.car_ == car)
			{
				return i;
			}
			if (car.state_ == 0 && gr.mecWork_ == 3 && gr.car_ == car)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// rank is used directly as an index into DEVELOPRANK_SPEED, so it must be within that table's
	/// range.
	/// </summary>
	public int GetSpeedFromDevelopRank(int rank)
	{
		return DEVELOPRANK_SPEED[rank];
	}

	/// <summary>
	/// Appends to the log kept in sysSave_.strs[4] and keeps only its last 1024 characters, so a
	/// 1100-character log is cut from position 76.
	/// </summary>
	public void AddErrorLog(string log)
	{
		sysSave_.strs[4] += log;
		if (StringEx.Length(sysSave_.strs[4]) > 1024)
		{
			sysSave_.strs[4] = StringEx.SubstringJ(sysSave_.strs[4], StringEx.Length(sysSave_.strs[4]) - 1024);
		}
		// Any exception from SaveSystem is swallowed, so writing a log entry never throws to the
		// caller.
		try
		{
			SaveSystem();
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Resizes the three tables to match the current car, part and character counts, then fills
	/// them from sysSave_.bins[1]. The read order and field widths must mirror SaveTakeData
	/// exactly.
	/// </summary>
	public void LoadTakeData()
	{
		takeCars_ = JTool.MakeArray<int[][]>(new int[] { carData_.Length, 10 });
		takeParts_ = JTool.MakeArray<int[][]>(new int[] { partsData_.Length, 8 });
		takeCharas_ = JTool.MakeArray<int[][]>(new int[] { characters_.Length, 7 });
		if (sysSave_.bins[1].Length == 0)
		{
			// With no saved data the freshly made tables stay all zero.
			return;
		}
		java.io.InputStream ins = null;
		try
		{
			ins = new java.io.ByteArrayInputStream(sysSave_.bins[1]);
			for (int i = 0; i < takeCars_.Length; i++)
			{
				// Each car record is one byte, four shorts and five bytes, so 14 bytes in all.
				takeCars_[i][0] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCars_[i][1] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeCars_[i][2] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeCars_[i][3] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeCars_[i][4] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeCars_[i][5] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCars_[i][6] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCars_[i][7] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCars_[i][8] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCars_[i][9] = kairo.unity.util.StreamUtil.ReadByte(ins);
			}
			for (int j = 0; j < takeParts_.Length; j++)
			{
				// Each part record is one byte, five shorts and two bytes, so 13 bytes in all.
				takeParts_[j][0] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeParts_[j][1] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeParts_[j][2] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeParts_[j][3] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeParts_[j][4] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeParts_[j][5] = kairo.unity.util.StreamUtil.ReadShort(ins);
				takeParts_[j][6] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeParts_[j][7] = kairo.unity.util.StreamUtil.ReadByte(ins);
			}
			for (int k = 0; k < takeCharas_.Length; k++)
			{
				// Each character record is seven single bytes.
				takeCharas_[k][0] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][1] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][2] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][3] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][4] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][5] = kairo.unity.util.StreamUtil.ReadByte(ins);
				takeCharas_[k][6] = kairo.unity.util.StreamUtil.ReadByte(ins);
			}
		}
		finally
		{
			if (ins != null)
			{
				// The stream is closed in finally, so it is released even when a read throws.
				ins.Close();
			}
			ins = null;
		}
	}

	/// <summary>
	/// Serializes the three tables in the same order and widths LoadTakeData reads, stores the
	/// bytes in sysSave_.bins[1], then saves.
	/// </summary>
	public void SaveTakeData()
	{
		java.io.ByteArrayOutputStream outs = null;
		try
		{
			outs = new java.io.ByteArrayOutputStream();
			for (int i = 0; i < takeCars_.Length; i++)
			{
				// The sbyte and short casts wrap values outside their range, so 200 written as a
				// byte becomes -56.
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][0]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeCars_[i][1]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeCars_[i][2]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeCars_[i][3]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeCars_[i][4]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][5]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][6]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][7]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][8]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCars_[i][9]);
			}
			for (int j = 0; j < takeParts_.Length; j++)
			{
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeParts_[j][0]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeParts_[j][1]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeParts_[j][2]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeParts_[j][3]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeParts_[j][4]);
				kairo.unity.util.StreamUtil.WriteShort(outs, (short)takeParts_[j][5]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeParts_[j][6]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeParts_[j][7]);
			}
			for (int k = 0; k < takeCharas_.Length; k++)
			{
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][0]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][1]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][2]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][3]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][4]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][5]);
				kairo.unity.util.StreamUtil.WriteByte(outs, (sbyte)takeCharas_[k][6]);
			}
			sysSave_.bins[1] = outs.ToByteArray();
		}
		finally
		{
			if (outs != null)
			{
				outs.Close();
			}
			outs = null;
		}
		// Called outside the try, so an exception while writing the tables skips this save.
		SaveSystem();
	}
}
}
