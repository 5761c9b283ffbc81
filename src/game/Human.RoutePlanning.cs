/*
 * Plans a racer's route through the next corner and appends the resulting RaceRouteNode entries to
 * route_. The plan takes the course sections around that corner and shifts their edge lines
 * sideways by percentage offsets. From the shifted lines it forms a triangle whose inscribed and
 * escribed circles bound the corner arc, then blends between the two circles to get the arc it
 * uses. Node positions and speeds come from that arc. The same pass also fills the shared fields
 * minCircle_, maxCircle_, triangle_ and thisCircle_, and MakeRoute can rewrite
 * targetSectionInLine_, which later calls read. RemakeRouteInStraight clears route_ and reruns
 * only the straight-to-corner case.
 */
using kairo.unity.m3d4.util3d;
using kairo.unity.util;
using kairo.unity.math;

namespace game
{
/**
 * 選手データ
 */

public partial class Human : kfw.bsp.IBspObject
{
	/**
	 * ルートを作成する
	 */
	public void MakeRoute()
	{
		// Builds either one approach node when targetSection_ is a corner, or an entry node and an
		// exit node for the corner the racer is in now; earlier nodes already in route_ are kept.
		game.map.Map map = apdat_.mapRace_;

		//次のノードがコーナーだった場合
		RaceRouteNode rn = null;
	    // Type 1 means the target is a corner. The casts below then expect a straight before it
	    // and a straight after it, and an InvalidCastException is thrown if the course does not
	    // fit.
	    if(map.course_[targetSection_].GetNodeType() == 1)
	    {
	    	//今のインの座標
			game.map.StraightNode thisSn = (game.map.StraightNode)map.course_[GetThisSection()];
	    	//次のアウトの座標
			game.map.CornerNode currSn = (game.map.CornerNode)map.course_[targetSection_];
	    	//次の更にそのあとのアウトの座標
			game.map.StraightNode nextSn = (game.map.StraightNode)map.course_[(targetSection_ + 1) % map.course_.Length];
	        // The inside edges are used unless the corner reports reverse, in which case the
	        // outside edges, swapped corner points and a negative sign for the offsets are used
	        // instead.
	        Vector3D[] p10 = thisSn.inside_;
	    	Vector3D[] p12 = nextSn.inside_;
			//インアウト判定
			Vector3D a0 = currSn.innerPoint_;
			Vector3D a1 = currSn.outerPoint_;
			int  		currIO  = 1;
			if(currSn.CheckReverse())
			{
		        p10 = thisSn.outside_;
		    	p12 = nextSn.outside_;
				a0 = currSn.outerPoint_;
				a1 = currSn.innerPoint_;
				currIO = -1;
			}

			// Shifts the edge by a percentage of the straight's width along its normal. For
			// example, width 120 and targetSectionInLine_ 25 give 30 units, and currIO sets the
			// side.
			Vector3D vOut0 = new Vector3D(
				thisSn.normal_.GetX() * currIO * thisSn.width_ * targetSectionInLine_ / 100
				,0
				,thisSn.normal_.GetZ() * currIO * thisSn.width_ * targetSectionInLine_ / 100
			);
			Vector3D vOut1 = new Vector3D(
				nextSn.normal_.GetX() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
				,0
				,nextSn.normal_.GetZ() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
			);
	
			//交点を求める
	        Vector3D a = new Vector3D(p10[0].GetX() + vOut0.GetX(), 0,p10[0].GetZ() + vOut0.GetZ());
	        // Each offset edge is stretched 1000 units along its straight's direction, so the two
	        // lines still cross when the corner is wide; b is where the approach line meets the
	        // exit line.
	        Vector3D b = KairoMath.GetCrossLine(
				a
				,new Vector3D(p10[1].GetX() + vOut0.GetX() +main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 1000.0f, 0 ,p10[1].GetZ() + vOut0.GetZ() +main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 1000.0f)
				,new Vector3D(p12[1].GetX() + vOut1.GetX(), 0 ,p12[1].GetZ() + vOut1.GetZ())
				,new Vector3D(p12[0].GetX() + vOut1.GetX() -main.AppData.ROTATE8VECTOR[nextSn.rotate_][0] * 1000.0f, 0 ,p12[0].GetZ() + vOut1.GetZ()-main.AppData.ROTATE8VECTOR[nextSn.rotate_][1] * 1000.0f));
	        
	        Vector3D vec1 = new Vector3D();
	        // Adding 8 before % 8 turns a negative rotate_ into a positive index, so -3 becomes 5
	        // and 3 stays 3.
	        int abs = (currSn.rotate_ + 8) % 8;
	        if (abs % 2 == 0) {
	            int idx1 = (currSn.inAngle_ + abs / 2) % 8;
	            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0], 0, main.AppData.ROTATE8VECTOR[idx1][1]);
	        } else {
	            // When the rotation is odd, the direction falls halfway between two of the eight
	            // directions, so the two unit vectors are averaged.
	            int idx1 = (currSn.inAngle_ + abs / 2) % 8;
	            int idx2 = (idx1 + 1) % 8;
	            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0] + (main.AppData.ROTATE8VECTOR[idx2][0] - main.AppData.ROTATE8VECTOR[idx1][0]) / 2.0f    //直線コーナーのときに入口との垂線を弾く
	            				, 0, main.AppData.ROTATE8VECTOR[idx1][1] + (main.AppData.ROTATE8VECTOR[idx2][1] - main.AppData.ROTATE8VECTOR[idx1][1]) / 2.0f);
	        }
	        // c and d span a 2000-unit line through the corner's chosen point a0 along vec1; this
	        // line cuts the approach and exit lines to close the triangle.
	        Vector3D c = new Vector3D(a0.GetX() - vec1.GetX() * 1000, 0 ,a0.GetZ() - vec1.GetZ() * 1000);
	        Vector3D d = new Vector3D(a0.GetX() + vec1.GetX() * 1000, 0 ,a0.GetZ() + vec1.GetZ() * 1000);
			
			// The approach line is re-cut here, so from now on a is no longer the start of the
			// offset edge but a corner of the triangle; c1 is where the exit line meets the same
			// line.
			a = KairoMath.GetCrossLine(a,b,c,d);
			Vector3D c1 = KairoMath.GetCrossLine(b, new Vector3D(p12[1].GetX() + vOut1.GetX(), 0 ,p12[1].GetZ() + vOut1.GetZ()), c, d);
			
			
			
			//距離の計算
			float[] tmp0 = main.AppData.GetInscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ());
			// tmp0 is the inscribed circle and tmp1 the escribed one; only their first three
			// values (x, z, radius) are copied into the shared fields.
			float[] tmp1 = main.AppData.GetEscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ(), 2);
			java.lang.JSystem.Arraycopy(tmp0, 0, minCircle_, 0, 3);
			java.lang.JSystem.Arraycopy(tmp1, 0, maxCircle_, 0, 3);
			triangle_[0] = a;
			triangle_[1] = b;
			triangle_[2] = c1;
			
			// targetSectionClipLine_ works as a percentage from the escribed circle (0) to the
			// inscribed one (100). At 25, the center is tmp1 + (tmp0 - tmp1) * 0.25, and the
			// radius is found the same way.
			float centerX = tmp1[0] + (tmp0[0] - tmp1[0]) * targetSectionClipLine_ / 100;
			float centerY = tmp1[1] + (tmp0[1] - tmp1[1]) * targetSectionClipLine_ / 100;
			float radius = tmp1[2] + (tmp0[2] - tmp1[2]) * targetSectionClipLine_ / 100;
			thisCircle_[0] = centerX;
			thisCircle_[1] = centerY;
			thisCircle_[2] = radius;
			
			// crossFt sets how far back from b along this straight's direction the entry point
			// innerPo lies.
			float crossFt = KairoMath.DotProduct(
   				b.GetX() ,b.GetZ()
   				,b.GetX()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0]
   				,b.GetZ()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1]
   				 , centerX, centerY); 
	        float innerPoX = b.GetX()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * crossFt;
	        float innerPoY = b.GetZ()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * crossFt;

			
			
			// The node sits 25 units and its posture point 50 units further back along the
			// straight from innerPo.
			rn = new RaceRouteNode();
			rn.pos_ = new float[]{
					innerPoX-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 25
					,innerPoY-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 25
		    	};
			rn.posture_ = new float[]{
					innerPoX-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 50
    				,innerPoY-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 50
			};
	    	rn.vec_ = main.AppData.ROTATE8VECTOR[currSn.inAngle_];
	    	// The flag value depends on whether the racer is drifting.
	    	if(CheckDrift())
	    	{
		    	rn.flag_ = 260;
	    	}
	    	else
	    	{
	    		rn.flag_ = 132;
	    	}
	    	// The speed is capped by the corner's own maximum speed, not by the arc radius.
	    	rn.speed_ = GetCornerNodeMaxSpeed(targetSection_);
	    	
	    	rn.cornerSection_ = targetSection_;
		    ((java.util.Vector<object>)route_).AddElement(rn);
	    }
	    else
	    {
	    	//前のルートの到達した状態から
			game.map.StraightNode lastSn = (game.map.StraightNode)map.course_[(GetThisSection() -1 +map.course_.Length) % map.course_.Length];
	    	//今の区画
			game.map.CornerNode  thisSn = (game.map.CornerNode)map.course_[GetThisSection()];
	    	//次の区画の直線
			game.map.StraightNode nextSn = (game.map.StraightNode)map.course_[targetSection_];
	    	//次の次の区画の直線
			game.map.CornerNode nextnextSn = (game.map.CornerNode)map.course_[(targetSection_ + 1) % map.course_.Length];
	    	//最後の区画からの到達する点
	    	Vector3D inX = KairoMath.GetCrossPlane(lastSn.outside_[0], lastSn.outside_[1], new Vector3D(x_,0,y_));
	    	// Measures how far the racer at (x_, y_) is from the point GetCrossPlane returns for
	    	// the previous straight's outside edge.
	    	float crsdx = inX.GetX() - x_;
	    	float crsdz = inX.GetZ() - y_;
			float dist2 = FastMath.Sqrt( (crsdx*crsdx) + (crsdz*crsdz));
	    	// Turns that distance into a rounded percentage of the straight's width. For example,
	    	// 30 units on width 120 gives 25. This overwrites the targetSectionInLine_ field
	    	// itself.
	    	targetSectionInLine_ = (int)(dist2 * 100.0f / lastSn.width_ + 0.5f);
	    	if(!thisSn.CheckReverse())
	    	{
		    	// For a corner that is not reversed, the percentage is flipped to count from the
		    	// other edge, so 25 becomes 75.
		    	targetSectionInLine_ = 100 - targetSectionInLine_;
	    	}
	        Vector3D[] p21 = lastSn.inside_;
	    	Vector3D[] p23 = nextSn.inside_;
			
			//インアウト判定
			Vector3D a1 = thisSn.innerPoint_;
			Vector3D a2 = thisSn.outerPoint_;
			int  		currIO  = 1;
			if(thisSn.CheckReverse())
			{
		        p21 = lastSn.outside_;
		    	p23 = nextSn.outside_;
				a1 = thisSn.outerPoint_;
				a2 = thisSn.innerPoint_;
				currIO = -1;
			}
			
			Vector3D vOut0 = new Vector3D(
				lastSn.normal_.GetX() * currIO * lastSn.width_ * targetSectionInLine_ / 100
				,0
				,lastSn.normal_.GetZ() * currIO * lastSn.width_ * targetSectionInLine_ / 100
			);
			Vector3D vOut1 = new Vector3D(
				nextSn.normal_.GetX() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
				,0
				,nextSn.normal_.GetZ() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
			);
			
			
			// The node is appended before it is filled in. Because route_ holds the reference,
			// later assignments still show up in it, and the early return below leaves exactly
			// this one node in the route.
			rn = new RaceRouteNode();
			((java.util.Vector<object>)route_).AddElement((RaceRouteNode)rn);
			rn.pos_ = new float[2];
	    	rn.vec_ = main.AppData.ROTATE8VECTOR[thisSn.inAngle_];
	    	// These defaults stay in place only until one of the two paths below overwrites them.
	    	rn.speed_ = 1.0f;
	    	rn.flag_ = 67;
	      
	    	//交点を求める
	        Vector3D a = new Vector3D(p21[0].GetX() + vOut0.GetX(), 0,p21[0].GetZ() + vOut0.GetZ());
	        Vector3D b = KairoMath.GetCrossLine(
				a
				,new Vector3D(p21[1].GetX() + vOut0.GetX() +main.AppData.ROTATE8VECTOR[lastSn.rotate_][0] * 1000.0f, 0 ,p21[1].GetZ() + vOut0.GetZ() +main.AppData.ROTATE8VECTOR[lastSn.rotate_][1] * 1000.0f)
				,new Vector3D(p23[1].GetX() + vOut1.GetX(), 0 ,p23[1].GetZ() + vOut1.GetZ())
				,new Vector3D(p23[0].GetX() + vOut1.GetX() -main.AppData.ROTATE8VECTOR[nextSn.rotate_][0] * 1000.0f, 0 ,p23[0].GetZ() + vOut1.GetZ()-main.AppData.ROTATE8VECTOR[nextSn.rotate_][1] * 1000.0f));
	        

	        Vector3D vec1 = new Vector3D();
	        
	        int abs = (thisSn.rotate_ + 8) % 8;
	        if (abs % 2 == 0) {
	            int idx1 = (thisSn.inAngle_ + abs / 2) % 8;
	            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0], 0, main.AppData.ROTATE8VECTOR[idx1][1]);
	        } else {
	            int idx1 = (thisSn.inAngle_ + abs / 2) % 8;
	            int idx2 = (idx1 + 1) % 8;
	            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0] + (main.AppData.ROTATE8VECTOR[idx2][0] - main.AppData.ROTATE8VECTOR[idx1][0]) / 2.0f    //直線コーナーのときに入口との垂線を弾く
	            				, 0, main.AppData.ROTATE8VECTOR[idx1][1] + (main.AppData.ROTATE8VECTOR[idx2][1] - main.AppData.ROTATE8VECTOR[idx1][1]) / 2.0f);
	        }
	        Vector3D c = new Vector3D(a1.GetX() - vec1.GetX() * 1000, 0 ,a1.GetZ() - vec1.GetZ() * 1000);
	        Vector3D d = new Vector3D(a1.GetX() + vec1.GetX() * 1000, 0 ,a1.GetZ() + vec1.GetZ() * 1000);
			
			a = KairoMath.GetCrossLine(a,b,c,d);
			Vector3D c1 = KairoMath.GetCrossLine(b, new Vector3D(p23[1].GetX() + vOut1.GetX(), 0 ,p23[1].GetZ() + vOut1.GetZ()), c, d);
			//距離の計算
			float[] tmp0 = main.AppData.GetInscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ());
	    	// An inscribed radius under 1 means the triangle has collapsed. The node then points
	    	// along the corner's exit direction and sits one unit behind the racer, and the shared
	    	// circle and triangle fields are left as they were.
	    	if(tmp0[2] < 1.0f)
	    	{
	    		rn.vec_ = main.AppData.ROTATE8VECTOR[thisSn.outAngle_];
		    	rn.pos_ = new float[]{x_ - rn.vec_[0], y_ - rn.vec_[1]};
		    	rn.flag_ = 4;
		    	return;
	    	}
			float[] tmp1 = main.AppData.GetEscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ(), 2);
			java.lang.JSystem.Arraycopy(tmp0, 0, minCircle_, 0, 3);
			java.lang.JSystem.Arraycopy(tmp1, 0, maxCircle_, 0, 3);
			triangle_[0] = a;
			triangle_[1] = b;
			triangle_[2] = c1;
			
			float centerX = tmp1[0] + (tmp0[0] - tmp1[0]) * targetSectionClipLine_ / 100;
			float centerY = tmp1[1] + (tmp0[1] - tmp1[1]) * targetSectionClipLine_ / 100;
			float radius = tmp1[2] + (tmp0[2] - tmp1[2]) * targetSectionClipLine_ / 100;
			// t measures the blended center against the racer's position and the previous
			// straight's direction; only its sign is tested here.
			float t = KairoMath.DotProduct(
   					x_ ,y_
   					,x_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][0]
   					,y_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][1]
   					, centerX, centerY);
			if(t < 0)
			{
   					// When t is negative, the blend ratio comes from the absolute values that the
   					// two circle centers give for the same measure, instead of from
   					// targetSectionClipLine_.
   					float cent0 = KairoMath.DotProduct(
		   					x_ ,y_
		   					,x_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][0]
		   					,y_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][1]
		   					, tmp0[0], tmp0[1]);
   					float cent1 = KairoMath.DotProduct(
		   					x_ ,y_
		   					,x_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][0]
		   					,y_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][1]
		   					, tmp1[0], tmp1[1]);
					if(cent0 < 0)
					{
						cent0 *= -1.0f;
					}
					if(cent1 < 0)
					{
						cent1 *= -1.0f;
					}
					float dCent = cent0 + cent1;
					// For example, cent0 = 10 and cent1 = 30 give dCent = 40 and intoCorner = 100
					// - 25 = 75, so the center lies 75% of the way toward the inscribed circle.
					float intoCorner = 100.0f - (cent0 * 100.0f / dCent);
					centerX = tmp1[0] + (tmp0[0] - tmp1[0]) * intoCorner / 100;
					centerY = tmp1[1] + (tmp0[1] - tmp1[1]) * intoCorner / 100;
					radius = tmp1[2] + (tmp0[2] - tmp1[2]) * intoCorner / 100;
					t = KairoMath.DotProduct(
   					x_ ,y_
   					,x_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][0]
   					,y_+main.AppData.ROTATE8VECTOR[lastSn.rotate_][1]
   					, centerX, centerY);
			}
			// The speed comes from the arc radius and the current steering, and is then held at or
			// below the corner's maximum speed.
			float spd = CalcSpeed (radius,GetSteering());
			spd = main.AppData.ClampMax(spd, GetCornerNodeMaxSpeed(GetThisSection()));
			thisCircle_[0] = centerX;
			thisCircle_[1] = centerY;
			thisCircle_[2] = radius;
			rn.speed_ = spd;
			rn.cornerSection_ = GetThisSection();
	    	rn.cornerRadius_ = radius;
			rn.cornerSteering_ = GetSteering();
			
		    
		    //内積を計算し、最後のルートノードまで内外線に対して垂直に進めるように交点を生成
	    	//最初のノードの位置調整
			float crossFt = KairoMath.DotProduct(
   				b.GetX() ,b.GetZ()
   				,b.GetX()-main.AppData.ROTATE8VECTOR[lastSn.rotate_][0]
   				,b.GetZ()-main.AppData.ROTATE8VECTOR[lastSn.rotate_][1]
   				, centerX, centerY); 
	    	// The entry node is placed on the line through b parallel to the previous straight,
	    	// crossFt units back from b.
	    	rn.pos_[0] = b.GetX()-main.AppData.ROTATE8VECTOR[lastSn.rotate_][0] * crossFt;
	    	rn.pos_[1] = b.GetZ()-main.AppData.ROTATE8VECTOR[lastSn.rotate_][1] * crossFt;
	    	
	    	rn.line_ = targetSectionInLine_;
			// On straights 60 units wide or less, the recorded line is kept between 15 and 85, so
			// 5 becomes 15.
			if(lastSn.width_ <= 60)
			{
				rn.line_ = main.AppData.Clamp(rn.line_,15,85);
			}
			rn = new RaceRouteNode();
			((java.util.Vector<object>)route_).AddElement((RaceRouteNode)rn);
			// The second node marks the corner exit; it shares the entry node's speed and arc
			// data.
			rn.pos_ = new float[2];//コーナー出口の重みを直線外口の重みによって決めるための計算
	    	rn.vec_ = main.AppData.ROTATE8VECTOR[thisSn.outAngle_];
			rn.flag_ = 15;
			rn.speed_ = spd;
			rn.cornerSection_ = GetThisSection();
	    	rn.cornerRadius_ = radius;
			rn.cornerSteering_ = GetSteering();
			crossFt = KairoMath.DotProduct(
   				b.GetX() ,b.GetZ()
   				,b.GetX()+main.AppData.ROTATE8VECTOR[nextSn.rotate_][0]
   				,b.GetZ()+main.AppData.ROTATE8VECTOR[nextSn.rotate_][1]
   				, centerX, centerY);
			
			//距離はもとの場所と最後のノードの初期位置の間の距離を利用する
			if(FastMath.Abs(thisSn.rotate_) <= 1)
				crossFt /= 2.0f;
	    	// The exit node lies forward from b along the next straight. For corners with
	    	// |rotate_| of 1 or less, the distance was halved just above.
	    	rn.pos_[0] = b.GetX()+main.AppData.ROTATE8VECTOR[nextSn.rotate_][0] * crossFt;
	    	rn.pos_[1] = b.GetZ()+main.AppData.ROTATE8VECTOR[nextSn.rotate_][1] * crossFt;
	    	rn.circleRadius_ = radius;
	    	rn.circleCenter_ = new float[]{centerX,centerY};
	    	// A rotate_ of zero or more counts as direction 1, and a negative one as -1.
	    	rn.circleDirect_ = ( thisSn.rotate_>=0 ) ? 1 : -1;
				
				//コーナー退場時には出口と入口が直結な場合そのことを考慮した点を生成する
				//ヘアピンコーナーのはじまり、終わりだった場合のやつ。少し手を加えて、角度が同じ方向出たときにも対応して終わり
				int diff = nextnextSn.outAngle_-thisSn.inAngle_;
				// Wraps the heading difference into -3..4 steps of eight. For example, 7 becomes
				// -1 and -5 becomes 3.
				if(diff <= -4)
					diff = 8 + diff;
				else if(diff > 4)
					diff -= 8;
		    	// This case covers a following corner whose exit heading is within one step of
		    	// this corner's entry heading.
		    	if(-1 <= diff && diff <= 1)
				{
					
					Vector3D in3 = nextnextSn.innerPoint_;
			    	if(nextnextSn.CheckReverse())
			    	{
						in3 = nextnextSn.outerPoint_;
			    	}
					//次の次のコーナー出口の座標を
					
					crsdx = in3.GetX() - a1.GetX();
					crsdz = in3.GetZ() - a1.GetZ();
					float disb2 = crsdx*crsdx+crsdz*crsdz;
					// The squared distance is compared with 200 squared to avoid a square root;
					// only when the two points are within 200 units does the flag change happen.
					if(disb2 < 200*200)
					{
						// BitUtil.Off runs on every node currently in route_, including nodes
						// added by earlier calls, not just the two added here.
						for(int idx = 0;idx < ((java.util.Vector<object>)route_).Size();++idx)
						{
							rn = (RaceRouteNode)((java.util.Vector<object>)route_).ElementAt(idx);
							rn.flag_ = BitUtil.Off(rn.flag_,2);
						}
					}
				}
	    }
	}

	/// <summary>
	/// Rebuilds the route from scratch while the racer is on a straight. The geometry is the same
	/// as in the corner-target branch of MakeRoute, and it writes the same shared fields.
	/// </summary>
	public void RemakeRouteInStraight()
	{
		game.map.Map map = apdat_.mapRace_;
		// Type 0 is a straight; in any other section the existing route is left untouched.
		if(map.course_[GetThisSection()].GetNodeType() != 0)
		{
			return;
		}
		((java.util.Vector<object>)route_).RemoveAllElements();
		//次のノードがコーナーだった場合
		RaceRouteNode rn = null;
    	//今のインの座標
		game.map.StraightNode thisSn = (game.map.StraightNode)map.course_[GetThisSection()];
    	//次のアウトの座標
		game.map.CornerNode currSn = (game.map.CornerNode)map.course_[targetSection_];
    	//次の更にそのあとのアウトの座標
		game.map.StraightNode nextSn = (game.map.StraightNode)map.course_[(targetSection_ + 1) % map.course_.Length];
        // From here the steps repeat MakeRoute's approach case. targetSection_ must be a
        // CornerNode and the section after it a StraightNode, or the casts above throw.
        Vector3D[] p10 = thisSn.inside_;
    	Vector3D[] p12 = nextSn.inside_;
		//インアウト判定
		Vector3D a0 = currSn.innerPoint_;
		Vector3D a1 = currSn.outerPoint_;
		int  		currIO  = 1;
		if(currSn.CheckReverse())
		{
	        p10 = thisSn.outside_;
	    	p12 = nextSn.outside_;
			a0 = currSn.outerPoint_;
			a1 = currSn.innerPoint_;
			currIO = -1;
		}

		Vector3D vOut0 = new Vector3D(
			thisSn.normal_.GetX() * currIO * thisSn.width_ * targetSectionInLine_ / 100
			,0
			,thisSn.normal_.GetZ() * currIO * thisSn.width_ * targetSectionInLine_ / 100
		);
		Vector3D vOut1 = new Vector3D(
			nextSn.normal_.GetX() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
			,0
			,nextSn.normal_.GetZ() * currIO * nextSn.width_ * targetSectionOutLine_ / 100
		);

		//交点を求める
        Vector3D a = new Vector3D(p10[0].GetX() + vOut0.GetX(), 0,p10[0].GetZ() + vOut0.GetZ());
        Vector3D b = KairoMath.GetCrossLine(
			a
			,new Vector3D(p10[1].GetX() + vOut0.GetX() +main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 1000.0f, 0 ,p10[1].GetZ() + vOut0.GetZ() +main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 1000.0f)
			,new Vector3D(p12[1].GetX() + vOut1.GetX(), 0 ,p12[1].GetZ() + vOut1.GetZ())
			,new Vector3D(p12[0].GetX() + vOut1.GetX() -main.AppData.ROTATE8VECTOR[nextSn.rotate_][0] * 1000.0f, 0 ,p12[0].GetZ() + vOut1.GetZ()-main.AppData.ROTATE8VECTOR[nextSn.rotate_][1] * 1000.0f));
        
        Vector3D vec1 = new Vector3D();
        int abs = (currSn.rotate_ + 8) % 8;
        if (abs % 2 == 0) {
            int idx1 = (currSn.inAngle_ + abs / 2) % 8;
            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0], 0, main.AppData.ROTATE8VECTOR[idx1][1]);
        } else {
            int idx1 = (currSn.inAngle_ + abs / 2) % 8;
            int idx2 = (idx1 + 1) % 8;
            vec1.Set(main.AppData.ROTATE8VECTOR[idx1][0] + (main.AppData.ROTATE8VECTOR[idx2][0] - main.AppData.ROTATE8VECTOR[idx1][0]) / 2.0f    //直線コーナーのときに入口との垂線を弾く
            				, 0, main.AppData.ROTATE8VECTOR[idx1][1] + (main.AppData.ROTATE8VECTOR[idx2][1] - main.AppData.ROTATE8VECTOR[idx1][1]) / 2.0f);
        }
        // As in MakeRoute, the line through the corner point a0 closes the triangle whose circles
        // bound the arc.
        Vector3D c = new Vector3D(a0.GetX() - vec1.GetX() * 1000, 0 ,a0.GetZ() - vec1.GetZ() * 1000);
        Vector3D d = new Vector3D(a0.GetX() + vec1.GetX() * 1000, 0 ,a0.GetZ() + vec1.GetZ() * 1000);
		
		a = KairoMath.GetCrossLine(a,b,c,d);
		Vector3D c1 = KairoMath.GetCrossLine(b, new Vector3D(p12[1].GetX() + vOut1.GetX(), 0 ,p12[1].GetZ() + vOut1.GetZ()), c, d);
		
		//距離の計算
		float[] tmp0 = main.AppData.GetInscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ());
		float[] tmp1 = main.AppData.GetEscribedCircle(a.GetX(), a.GetZ(), b.GetX(), b.GetZ(), c1.GetX(), c1.GetZ(), 2);
		java.lang.JSystem.Arraycopy(tmp0, 0, minCircle_, 0, 3);
		java.lang.JSystem.Arraycopy(tmp1, 0, maxCircle_, 0, 3);
		triangle_[0] = a;
		triangle_[1] = b;
		triangle_[2] = c1;
		
		// The arc is again blended by targetSectionClipLine_. There is no fallback for a negative
		// measure here, unlike the corner case in MakeRoute.
		float centerX = tmp1[0] + (tmp0[0] - tmp1[0]) * targetSectionClipLine_ / 100;
		float centerY = tmp1[1] + (tmp0[1] - tmp1[1]) * targetSectionClipLine_ / 100;
		float radius = tmp1[2] + (tmp0[2] - tmp1[2]) * targetSectionClipLine_ / 100;
		thisCircle_[0] = centerX;
		thisCircle_[1] = centerY;
		thisCircle_[2] = radius;
		
		float crossFt = KairoMath.DotProduct(
				b.GetX() ,b.GetZ()
				,b.GetX()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0]
				,b.GetZ()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1]
				 , centerX, centerY); 
        float innerPoX = b.GetX()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * crossFt;
        float innerPoY = b.GetZ()-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * crossFt;

		
		
		// After the clear above, this single approach node is the whole route.
		rn = new RaceRouteNode();
		rn.pos_ = new float[]{
				innerPoX-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 25
				,innerPoY-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 25
	    	};
		rn.posture_ = new float[]{
				innerPoX-main.AppData.ROTATE8VECTOR[thisSn.rotate_][0] * 50
				,innerPoY-main.AppData.ROTATE8VECTOR[thisSn.rotate_][1] * 50
		};
    	rn.vec_ = main.AppData.ROTATE8VECTOR[currSn.inAngle_];
    	if(CheckDrift())
    	{
	    	rn.flag_ = 260;
    	}
    	else
    	{
    		rn.flag_ = 132;
    	}
    	rn.speed_ = GetCornerNodeMaxSpeed(targetSection_);
    	
    	rn.cornerSection_ = targetSection_;
	    ((java.util.Vector<object>)route_).AddElement(rn);
	}
}
}
