/*
 * Prepares the starting state of several SubForm screens. Each Init method reads game data from
 * apdat_ and store_ into the shared fields (list1_, list2_, list3_, ary1_, ary2_, qlist1_, tabs_,
 * commands_ and others), sorting or grouping entries so later code can address them by position.
 * Some also build SwipeBox widgets, a popup panel or an offscreen image, start event resources,
 * fire one-time events and clear touch guides. The garage, get-item, developed-machine and
 * offer-list initializers read list1_ or list4_ as input, so a caller fills those fields first
 * when that path is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using game;
using data;
using game.ui;
using game.map;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graphics;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Gathers (parts, owning car) pairs, passes them to GetPartsTable to get ary1_, then
		/// splits the first table entry's DataPack list into groups that each start at a car pack.
		/// ary2_ and value4_ receive those groups.
		/// </summary>
		private void TYPE_COMPOSE_PARTS_SELECT_Init()
		{
			ary1_ = new java.util.Vector();
			java.util.Vector vector = new java.util.Vector();
			for (int i = 0; i < store_.stock_.Count; i++)
			{
				// Stock parts get a null owner in the pair, which keeps them apart from parts
				// mounted on a car.
				Parts parts = store_.stock_[i].Get<Parts>();
				if (parts != null)
				{
					vector.AddElement(new object[]
					{
						parts,
						null
					});
				}
			}
			for (int i = 0; i < apdat_.garage_.Count; i++)
			{
				Car car = apdat_.garage_[i];
				if (!(car == null))
				{
					for (int j = 0; j < car.parts_.Length; j++)
					{
						Parts parts = car.parts_[j];
						if (parts != null)
						{
							// From cars, only parts that pass IsCompose are offered. Stock parts
							// are added whatever their kind.
							if (parts.IsCompose())
							{
								vector.AddElement(new object[]
								{
									parts,
									car
								});
							}
						}
					}
				}
			}
			// The code below reads each element of this result as an object array whose second
			// item is a Vector of DataPack.
			ary1_ = GetPartsTable(vector, false);
			tabs_ = new int[]
			{
				0,
				1
			};
			tab_ = 0;
			if (ary1_.Size() > 0)
			{
				object[] array = (object[])ary1_.FirstElement();
				java.util.Vector vector2 = (java.util.Vector)array[1];
				// When the first entry holds more than one pack and its first pack wraps a Car,
				// the selection starts at index 1.
				if (vector2.Size() > 1)
				{
					DataPack dataPack2 = (DataPack)vector2.FirstElement();
					Car car = dataPack2.Get<Car>();
					if (car != null)
					{
						select_ = 1;
					}
				}
			}
			// Each pack holding a Car opens a new group tagged -1, and the packs after it join
			// that group until the next car. Example: packs [CarA, p1, p2, CarB, p3] give [CarA,
			// p1, p2] and [CarB, p3]. Packs before the first car are dropped because vector2 is
			// still null.
			java.util.Vector carGroups = new java.util.Vector();
			if (ary1_.Size() > 0)
			{
				object[] array = (object[])ary1_.FirstElement();
				java.util.Vector vector3 = (java.util.Vector)array[1];
				java.util.Vector vector2 = null;
				for (int i = 0; i < vector3.Size(); i++)
				{
					DataPack dataPack2 = (DataPack)vector3.ElementAt(i);
					Car car = dataPack2.Get<Car>();
					if (car != null)
					{
						vector2 = new java.util.Vector();
						vector2.Add(dataPack2);
						carGroups.Add(new object[]
						{
							new java.lang.JInteger(-1),
							vector2
						});
					}
					else if (vector2 != null)
					{
						vector2.Add(dataPack2);
					}
				}
			}
			// value4_ stays -1 when no group was found. ary2_ is only replaced when there is at
			// least one group.
			value4_ = -1;
			if (carGroups.Size() > 0)
			{
				ary2_ = carGroups;
				value4_ = 0;
			}
		}

		/// <summary>
		/// Builds a sample car from the group car's data, dev kit and drive, and stores its 28 spec
		/// values in list5_. list3_ pairs the sum of specs 1 to 3 taken from list4_, which this
		/// method reads but does not set, with the same sum from the sample car.
		/// </summary>
		private void TYPE_DEVELOPED_MACHINE_Init()
		{
			Group group = apdat_.groups_[arg1_];
			Car car = group.car_;
			CarData data = car.GetData();
			Car car2 = apdat_.MakeSampleCar(data, car.devKit_, car.GetDrive());
			list5_ = new int[28];
			for (int i = 0; i < list5_.Length; i++)
			{
				list5_[i] = car2.GetSpeck(i, false, true);
			}
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			list1_ = new int[3];
			list2_ = new int[3];
			int num = list5_[1] + list5_[2] + list5_[3];
			int num2 = list4_[1] + list4_[2] + list4_[3];
			list3_ = new int[]
			{
				num2,
				num
			};
			// Integer percentage of durability against spec 0. Example: 20 of 80 gives 25 and
			// fires event 458. 21 of 80 gives 26 and does not. The event runs only once and only
			// while a dev kit is attached.
			if (!apdat_.CheckAlreadyEvent(458) && car.devKit_ != null && car.durability_ * 100 / car.GetSpeck(0, true, true) <= 25)
			{
				apdat_.ExecEvent(458, car.name_, null);
			}
			// Cleared last, because both MakeSampleCar and the event check above read devKit_.
			car.devKit_ = null;
		}

		private void TYPE_SPONSOR_CONTRACT_Init()
		{
			// One slot per sponsor index. The contract update clears new_ on each sponsor whose
			// slot is above zero.
			list2_ = new int[apdat_.sponsorData_.Length];
		}

		/// <summary>
		/// list1_ holds garage indices. It is built only when not preset: just car_'s index if car_
		/// is in the garage, otherwise every garage car. Each listed car gets BeginEquip.
		/// </summary>
		private void TYPE_GARAGE_Init()
		{
			if (list1_ == null)
			{
				java.util.Vector vector = new java.util.Vector();
				if (car_ != null)
				{
					for (int i = 0; i < apdat_.garage_.Count; i++)
					{
						if (car_ != apdat_.garage_[i])
						{
						}
						else
						{
							vector.AddElement(new java.lang.JInteger(i));
							apdat_.garage_[i].BeginEquip();
						}
					}
				}
				// Reached when car_ is null or not in the garage, so the screen then lists the
				// whole garage.
				if (vector.Size() <= 0)
				{
					for (int i = 0; i < apdat_.garage_.Count; i++)
					{
						vector.AddElement(new java.lang.JInteger(i));
						apdat_.garage_[i].BeginEquip();
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(vector);
			}
			// Type 53 gets five commands, including 8, which the garage update treats as a sale.
			// Every other type gets four, with 5 first.
			if (type_ == 53)
			{
				commands_ = new int[]
				{
					0,
					2,
					1,
					3,
					8
				};
			}
			else
			{
				commands_ = new int[]
				{
					5,
					0,
					2,
					1
				};
			}
			// For types 51 and 171, slot 0 becomes 7 when the selected entry is car_ and 5
			// otherwise. select_ must be a valid index into list1_ here.
			if (type_ == 51 || type_ == 171)
			{
				if (car_ == apdat_.garage_[list1_[select_]])
				{
					commands_[0] = 7;
				}
				else
				{
					commands_[0] = 5;
				}
			}
			swipeBox_ = new SwipeBox();
			// One swipe item per command, with scrolling turned off.
			swipeBox_.Init(40, 40, commands_.Length, 2, true);
			swipeBox_.scrollEnable_ = false;
		}

		/// <summary>
		/// list1_ must be preset: element 0 picks the kind and element 1 carries a packed value.
		/// Kind 2 unpacks a Parts into parts_. Kind 5 fills car_ and chara_ from the defaults.
		/// </summary>
		private void TYPE_GETITEM_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[]
			{
				2
			};
			SetEvent(0);
			jingle_ = 5;
			if (list1_[0] == 2)
			{
				parts_ = apdat_.UnpackElements(list1_[1]).Get<Parts>();
			}
			if (list1_[0] == 5)
			{
				GetDefaultCarDriver(out car_, out chara_);
			}
		}

		/// <summary>
		/// Lists the indices of items with category 1 and state 1. If flag 8192 is set and some
		/// tunable car is below 100 percent tune ratio, the marker -1 is appended.
		/// </summary>
		private void TYPE_LABORATORY_Init()
		{
			java.util.Vector vector = new java.util.Vector();
			for (int i = 0; i < apdat_.itemData_.Length; i++)
			{
				ItemData itemData = apdat_.itemData_[i];
				if (itemData != null)
				{
					if (itemData.category_ == 1)
					{
						if (itemData.state_ == 1)
						{
							vector.AddElement(new java.lang.JInteger(i));
						}
					}
				}
			}
			list1_ = apdat_.IntegerVectorToIntAry(vector);
			// Bubble sort on item index plus 1000 when state_ is 1. Every entry gathered above has
			// state 1, so each key gets the same offset.
			for (int num2 = 0; num2 < list1_.Length - 1; num2++)
			{
				for (int num = list1_.Length - 1; num > num2; num--)
				{
					int num3 = list1_[num - 1];
					if (apdat_.itemData_[num3].state_ == 1)
					{
						num3 += 1000;
					}
					int num4 = list1_[num];
					if (apdat_.itemData_[num4].state_ == 1)
					{
						num4 += 1000;
					}
					if (num3 > num4)
					{
						int num5 = list1_[num];
						list1_[num] = list1_[num - 1];
						list1_[num - 1] = num5;
					}
				}
			}
			if (apdat_.Check(8192))
			{
				for (int num2 = 0; num2 < apdat_.carData_.Length; num2++)
				{
					if (apdat_.carData_[num2] != null)
					{
						if (apdat_.carData_[num2].tunePossible_)
						{
							if (apdat_.carData_[num2].GetTuneRatio() < 100)
							{
								list1_ = Util.ArrayExpand(list1_, list1_.Length + 1);
								list1_[list1_.Length - 1] = -1;
								// The break adds -1 once, however many cars qualify.
								// TYPE_LABORATORY_Update opens the tune machine list when it is
								// chosen.
								break;
							}
						}
					}
				}
			}
			list2_ = new int[apdat_.itemData_.Length];
			apdat_.ClearTouchGuide(13);
		}

		/// <summary>
		/// Builds two tables: table 0 holds car kits (or only kit_) plus car data on shop sale, and
		/// table 1 holds drive data with state 1. It then makes a sample car for each table 0 entry
		/// and a swipe box for each table.
		/// </summary>
		private void TYPE_CREATE_CAR_Init()
		{
			apdat_.ClearTouchGuide(6);
			dataTable_ = new global::System.Collections.Generic.List<DataTable>();
			DataTable item = new DataTable(0, null);
			if (kit_ != null)
			{
				item.List.Add(new DataPack(kit_));
			}
			else
			{
				foreach (DataPack current in store_.kits_)
				{
					bool flag = false;
					CarKit carKit = current.Get<CarKit>();
					// Kits that EqualsKit matches share one entry: opt_[0] counts the copies, and
					// the entry keeps the kit with the larger exp_. A new entry starts through
					// SetOption(1).
					for (int i = 0; i < item.List.Count; i++)
					{
						CarKit carKit2 = item.List[i].Get<CarKit>();
						if (EqualsKit(carKit2, carKit))
						{
							item.List[i].opt_[0]++;
							if (carKit2.exp_ < carKit.exp_)
							{
								item.List[i].data_ = carKit;
							}
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						DataPack item2 = new DataPack(carKit).SetOption(1);
						item.List.Add(item2);
					}
				}
				foreach (CarData carData in apdat_.carData_)
				{
					if (carData != null)
					{
						if (carData.shopSale_)
						{
							item.List.Add(new DataPack(carData));
						}
					}
				}
			}
			dataTable_.Add(item);
			item = new DataTable(1, null);
			foreach (DriveData driveData in apdat_.driveData_)
			{
				if (driveData.state_ == 1)
				{
					item.List.Add(new DataPack(driveData));
				}
			}
			dataTable_.Add(item);
			foreach (DataTable current2 in dataTable_)
			{
				// Sort keys put kits before car data and car data before drives. Example: a kit
				// with sort_ 3 and grade_ 2 gets 32, car data with sort_ 3 gets 10030, and drive
				// id 4 gets 20040.
				int[] array = new int[current2.List.Count];
				for (int k = 0; k < array.Length; k++)
				{
					DataPack dataPack = current2.List[k];
					if (dataPack.type_ == 9)
					{
						CarKit carKit3 = dataPack.Get<CarKit>();
						array[k] = 0 + carKit3.GetData().sort_ * 10 + carKit3.grade_;
					}
					else if (dataPack.type_ == 2)
					{
						CarData carData2 = dataPack.Get<CarData>();
						array[k] = 10000 + carData2.sort_ * 10;
					}
					else if (dataPack.type_ == 10)
					{
						DriveData driveData2 = dataPack.Get<DriveData>();
						array[k] = 20000 + driveData2.id_ * 10;
					}
				}
				for (int num2 = 0; num2 < array.Length - 1; num2++)
				{
					for (int num = array.Length - 1; num > num2; num--)
					{
						if (array[num - 1] > array[num])
						{
							Util.ArrayChange(array, num - 1, num);
							// Each swap is applied to both the key array and the list, which keeps
							// them aligned.
							Util.ArrayChange(current2.List, num - 1, num);
						}
					}
				}
			}
			// cars_[l] matches dataTable_[0].List[l], so it must be built after the sort.
			cars_ = new Car[dataTable_[0].List.Count];
			for (int l = 0; l < cars_.Length; l++)
			{
				cars_[l] = apdat_.MakeSampleCar(dataTable_[0].List[l], null);
			}
			// Box 0 for table 0 goes to swipeBox_ and box 1 for table 1 goes to object_. Both
			// start at select_, and only box 0 scrolls.
			list1_ = new int[2];
			for (int k = 0; k < 2; k++)
			{
				SwipeBox swipeBox = new SwipeBox();
				if (k == 0)
				{
					swipeBox.Init(50, 60, dataTable_[k].List.Count, 2, true);
				}
				else
				{
					swipeBox.Init(36, 60, dataTable_[k].List.Count, 2, true);
				}
				swipeBox.SetSelect(select_);
				swipeBox.focusScale_ = false;
				swipeBox.markerEnable_ = true;
				swipeBox.SetMarker(select_);
				// Overlays the item rectangle in white under render mode (1, 64, 255). The push
				// and pop keep that mode from reaching later drawing.
				swipeBox.SetLightRender(delegate(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item3)
				{
					g.PushRenderMode(1, 64, 255);
					g.SetColor(255, 255, 255);
					g.FillRect((float)x, (float)y, (float)width, (float)height);
					g.PopRenderMode();
				});
				if (k == 1)
				{
					swipeBox.scrollEnable_ = false;
				}
				if (k == 0)
				{
					swipeBox_ = swipeBox;
				}
				else
				{
					object_ = swipeBox;
				}
			}
			// The image is 2 pixels larger than an item so that the dark shape drawn at offset (2,
			// 2) fits.
			imgHeadBack_ = Image.CreateImage(swipeBox_.ItemWidth + 2, swipeBox_.ItemHeight + 2);
			Offscreen.Render(imgHeadBack_, delegate(Graphics g, Offscreen ofs)
			{
				g.SetClipEnable(true);
				g.SetColor(26, 26, 74);
				apdat_.FillArcRect(g, 2, 2, swipeBox_.ItemWidth, swipeBox_.ItemHeight, 5);
				apdat_.FillArcRect(g, 0, 0, swipeBox_.ItemWidth, swipeBox_.ItemHeight, 5);
				g.SetColor(254, 254, 254);
				apdat_.FillArcRect(g, 1, 1, swipeBox_.ItemWidth - 2, swipeBox_.ItemHeight - 2, 4);
				// The figure clip limits the gradient to the inner rounded rectangle. The vertices
				// are x, y, z triples for the corners (0,0), (W,0), (W,H) and (0,H), joined as
				// triangles 0-1-3 and 1-2-3. The two top corners get the darker blue and the two
				// bottom corners the lighter one.
				g.SetFigureClipBegin(true);
				g.SetColor(2, 53, 255);
				apdat_.FillArcRect(g, 2, 2, swipeBox_.ItemWidth - 4, swipeBox_.ItemHeight - 4, 3);
				g.SetFigureClipEnd();
				float[] vertexs = new float[]
				{
					0f,
					0f,
					0f,
					(float)swipeBox_.ItemWidth,
					0f,
					0f,
					(float)swipeBox_.ItemWidth,
					(float)swipeBox_.ItemHeight,
					0f,
					0f,
					(float)swipeBox_.ItemHeight,
					0f
				};
				int[] colors = new int[]
				{
					Graphics.GetColorOfRGB(2, 53, 255),
					Graphics.GetColorOfRGB(2, 53, 255),
					Graphics.GetColorOfRGB(125, 151, 255),
					Graphics.GetColorOfRGB(125, 151, 255)
				};
				g.DrawPolygons(null, vertexs, null, colors, new int[]
				{
					0,
					1,
					3,
					1,
					2,
					3
				}, null);
				g.ClearFigureClip();
				return true;
			});
			switch1_ = true;
			if (arg1_ == 1)
			{
				switch1_ = false;
			}
		}

		/// <summary>
		/// list1_ lists the slots of group value1_: the driver id (or -1), each mechanic id, then
		/// -2 when the mechanic count is below GetMechanicMax. tabs_ adds 6 when any member has
		/// more than one skill slot.
		/// </summary>
		private void TYPE_GROUPINFO_Init()
		{
			Group group = apdat_.groups_[value1_];
			java.util.Vector vector = new java.util.Vector();
			if (group.driver_ == -1)
			{
				vector.AddElement(new java.lang.JInteger(-1));
			}
			else
			{
				vector.AddElement(new java.lang.JInteger(group.driver_));
			}
			for (int i = 0; i < group.mechanic_.Size(); i++)
			{
				vector.AddElement(group.mechanic_.ElementAt(i));
			}
			if (group.mechanic_.Size() < apdat_.GetMechanicMax())
			{
				vector.AddElement(new java.lang.JInteger(-2));
			}
			list1_ = apdat_.IntegerVectorToIntAry(vector);
			vector = new java.util.Vector();
			vector.AddElement(new java.lang.JInteger(0));
			vector.AddElement(new java.lang.JInteger(1));
			vector.AddElement(new java.lang.JInteger(5));
			for (int i = 0; i < list1_.Length; i++)
			{
				// The negative markers -1 and -2 are skipped so they never index characters_.
				if (list1_[i] >= 0)
				{
					if (apdat_.characters_[list1_[i]].GetSkillSlots().Length > 1)
					{
						vector.AddElement(new java.lang.JInteger(6));
						break;
					}
				}
			}
			tabs_ = apdat_.IntegerVectorToIntAry(vector);
			apdat_.ClearTouchGuide(7);
			popupPanel_ = new PopupPanel();
			// Anchors the popup at x = width/2 + width/3. Example: a width of 960 gives 480 + 320
			// = 800. Group2 and Group3 appear only when that many groups exist.
			popupPanel_.Open(view_.GetGameWidth() / 2 + view_.GetGameWidth() / 3, view_.GetGameHeight() - 3, false);
			popupPanel_.Add(new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Employ
			});
			popupPanel_.Add(new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Layoff
			});
			popupPanel_.Add(new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Group1
			});
			if (apdat_.groups_.Length >= 2)
			{
				popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.Group2
				});
			}
			if (apdat_.groups_.Length >= 3)
			{
				popupPanel_.Add(new PopupPanel.PopupType[]
				{
					PopupPanel.PopupType.Group3
				});
			}
		}

		/// <summary>
		/// Fills four views. ary1_ holds member layout triples, list1_ their range, qlist1_ car ids
		/// in rows of four, list2_ license ids, and ary2_ dated history entries.
		/// </summary>
		private void TYPE_TEAMINFO_Init()
		{
			ary1_ = new java.util.Vector();
			for (int i = 0; i < apdat_.groups_.Length; i++)
			{
				for (int j = 0; j < apdat_.groups_[i].mechanic_.Size(); j++)
				{
					int num = ((java.lang.JInteger)apdat_.groups_[i].mechanic_.ElementAt(j)).IntValue();
					int num2 = ary1_.Size();
					// Mechanic n gets 20*(n/2) + 12*(n%2) and -8 for odd n, which zigzags them two
					// per step. For n = 0 to 3 this gives (0,0), (12,-8), (20,0) and (32,-8).
					int num3 = 20 * (num2 / 2) + 12 * (num2 % 2);
					int num4 = num2 % 2 * -8;
					ary1_.AddElement(new int[]
					{
						num,
						num3,
						num4
					});
				}
			}
			int num5 = 1;
			// Drivers follow the mechanics' (count+1)/2 steps. Example: 3 mechanics give 2 steps,
			// so the drivers get 60, 80 and so on.
			int num6 = (ary1_.Size() + 1) / 2;
			for (int i = 0; i < apdat_.groups_.Length; i++)
			{
				if (apdat_.groups_[i].driver_ != -1)
				{
					int num7 = 20 * (num6 + num5);
					int num8 = 0;
					ary1_.AddElement(new int[]
					{
						apdat_.groups_[i].driver_,
						num7,
						num8
					});
					num5++;
				}
			}
			// The range spans 8 before the first entry's second value to 8 after the last one's,
			// or [0, 0] when there are no members.
			int num9 = ary1_.Size() == 0 ? 0 : ((int[])ary1_.FirstElement())[1] - 8;
			int num10 = ary1_.Size() == 0 ? 0 : ((int[])ary1_.LastElement())[1] + 8;
			list1_ = new int[]
			{
				num9,
				num10
			};
			List<List<CarData>> list = new List<List<CarData>>();
			List<CarData> list2 = new List<CarData>();
			foreach (CarData carData in apdat_.carData_)
			{
				if (carData != null)
				{
					// Cars with flag 1024 are left out unless acquired or inside their special
					// lottery term.
					if (carData.Check(1024L) && !carData.acquired_ && !carData.CheckSpecialLotteryTerm())
					{
						continue;
					}
					list2.Add(carData);
				}
			}
			for (int i = 0; i < list2.Count - 1; i++)
			{
				for (int j = list2.Count - 1; j > i; j--)
				{
					if (list2[j - 1].sort_ > list2[j].sort_)
					{
						Util.ArrayChange(list2, j - 1, j);
					}
				}
			}
			CarData carData2 = null;
			foreach (CarData current in list2)
			{
				if (current != null)
				{
					// A new row starts on a bodyStyle_ change or when the row already holds 4.
					// Example: five sedans and then a coupe give [4 sedans], [1 sedan], [coupe].
					// The null check on carData2 ensures Last() is never called on an empty list.
					if (carData2 == null || current.bodyStyle_ != carData2.bodyStyle_ || list.Last<List<CarData>>().Count >= 4)
					{
						list.Add(new List<CarData>());
					}
					list.Last<List<CarData>>().Add(current);
					carData2 = current;
				}
			}
			qlist1_ = new int[list.Count][];
			for (int i = 0; i < list.Count; i++)
			{
				qlist1_[i] = new int[4];
				// Short rows are padded with -1.
				Util.ArrayInit(qlist1_[i], -1);
				for (int l = 0; l < list[i].Count; l++)
				{
					qlist1_[i][l] = list[i][l].id_;
				}
			}
			selects_ = new int[2];
			List<int> list3 = new List<int>();
			foreach (LicenseData licenseData in apdat_.licenseData_)
			{
				if (licenseData != null)
				{
					if (licenseData.state_ != 0)
					{
						list3.Add(licenseData.id_);
					}
				}
			}
			// Licenses with a non-zero state, ordered by ascending level.
			ArrayUtil.Sort<int>(list3, delegate(int value1, int value2)
			{
				return this.apdat_.licenseData_[value1].GetLevel() - this.apdat_.licenseData_[value2].GetLevel();
			}, null);
			list2_ = list3.ToArray();
			List<History.Record> list4 = new List<History.Record>();
			// Record buckets are filtered by index. Bucket 8 keeps only its first record. Bucket 0
			// keeps records whose args_[0] is a multiple of 10. Bucket 6 drops out-of-range entry
			// indices and type-6 entries with a non-zero args_[1]. Bucket 7 drops out-of-range
			// indices. Other buckets keep everything.
			for (int j = 0; j < apdat_.history_.records_.Length; j++)
			{
				List<History.Record> records = apdat_.history_.records_[j];
				if (j == 8)
				{
					if (records.Count > 0)
					{
						list4.Add(records[0]);
					}
				}
				else if (j == 0)
				{
					foreach (History.Record current2 in records)
					{
						if (current2.args_[0] % 10 == 0)
						{
							list4.Add(current2);
						}
					}
				}
				else if (j == 6)
				{
					foreach (History.Record current3 in records)
					{
						if (current3.args_[0] < 0 || apdat_.entryData_.Length <= current3.args_[0])
						{
						}
						else
						{
							if (apdat_.entryData_[current3.args_[0]].type_ == 6 && current3.args_[1] != 0)
							{
								continue;
							}
							list4.Add(current3);
						}
					}
				}
				else if (j == 7)
				{
					foreach (History.Record current4 in records)
					{
						if (current4.args_[0] < 0 || apdat_.entryData_.Length <= current4.args_[0])
						{
						}
						else
						{
							list4.Add(current4);
						}
					}
				}
				else
				{
					foreach (History.Record current5 in records)
					{
						list4.Add(current5);
					}
				}
			}
			// Newest date first. Records with equal dates put the higher id first.
			ArrayUtil.Sort<History.Record>(list4, delegate(History.Record rec1, History.Record rec2)
			{
				if (rec1.date_ == rec2.date_)
				{
					return rec2.id_ - rec1.id_;
				}
				return -(rec1.date_ - rec2.date_);
			}, null);
			// ary2_ mixes date values and Record objects: a date is inserted before the first
			// record of each calendar day. The day is keyed by the three calendar fields packed as
			// a*10000 + b*100 + c.
			ary2_ = new java.util.Vector();
			int num11 = -1;
			for (int m = 0; m < list4.Count; m++)
			{
				int[] calendar = apdat_.GetCalendar(list4[m].date_, false);
				int num12 = calendar[0] * 10000 + calendar[1] * 100 + calendar[2];
				if (num12 != num11)
				{
					ary2_.Add(list4[m].date_);
					num11 = num12;
				}
				ary2_.Add(list4[m]);
			}
		}

		/// <summary>
		/// When list1_ is not preset, it collects characters that pass CheckOfferList. arg1_ 1 also
		/// requires flag 4 and arg1_ 2 requires flag 8.
		/// </summary>
		private void TYPE_OFFERLIST_Init()
		{
			if (list1_ == null)
			{
				java.util.Vector vector = new java.util.Vector();
				for (int i = 0; i < apdat_.characters_.Length; i++)
				{
					data.Character character = apdat_.characters_[i];
					if (character != null)
					{
						if (character.CheckOfferList())
						{
							if (arg1_ != 1 || character.Check(4L))
							{
								if (arg1_ != 2 || character.Check(8L))
								{
									vector.AddElement(new java.lang.JInteger(i));
								}
							}
						}
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(vector);
			}
			// Descending sort on contract cost, plus 1,000,000 for flag 4, plus 100,000,000 for
			// new_. Example: a new character costing 5,000 (100,005,000) ranks above a non-new
			// flag-4 character costing 900,000 (1,900,000).
			for (int num2 = 0; num2 < list1_.Length - 1; num2++)
			{
				for (int num = list1_.Length - 1; num > num2; num--)
				{
					int num3 = apdat_.characters_[list1_[num - 1]].GetContractCost();
					if (apdat_.characters_[list1_[num - 1]].Check(4L))
					{
						num3 += 1000000;
					}
					if (apdat_.characters_[list1_[num - 1]].new_)
					{
						num3 += 100000000;
					}
					int num4 = apdat_.characters_[list1_[num]].GetContractCost();
					if (apdat_.characters_[list1_[num]].Check(4L))
					{
						num4 += 1000000;
					}
					if (apdat_.characters_[list1_[num]].new_)
					{
						num4 += 100000000;
					}
					if (num3 < num4)
					{
						int num5 = list1_[num];
						list1_[num] = list1_[num - 1];
						list1_[num - 1] = num5;
					}
				}
			}
			int num6 = 0;
			int num7 = 0;
			for (int i = 0; i < list1_.Length; i++)
			{
				if (list1_[i] >= 0)
				{
					data.Character character = apdat_.characters_[list1_[i]];
					if (character.Check(4L))
					{
						num6++;
					}
					else
					{
						num7++;
					}
					// A level is rolled once per character. The base comes from save slot 97 (flag
					// 4) or 98, with the range [base*80/100-3, base*90/100+3], each end at least
					// 1. Example: base 20 gives 13 to 21, and Random returning 4 with firstLevel_
					// 1 gives 13+4-1+1 = 17, capped at 99.
					if (!character.decideLevel_)
					{
						character.decideLevel_ = true;
						int num8 = 0;
						if (character.Check(4L))
						{
							num8 = apdat_.save_.ints[97];
						}
						else
						{
							num8 = apdat_.save_.ints[98];
						}
						int num9 = AppData.ClampMin(num8 * 80 / 100 - 3, 1);
						int num10 = AppData.ClampMin(num8 * 90 / 100 + 3, 1);
						int num11 = AppData.ClampMax(num9 + Util.Random(num10 - num9 + 1) - 1 + character.firstLevel_, 99);
						while (character.level_ < num11)
						{
							character.LevelUp();
						}
					}
					if (character.tension_ == 0)
					{
						character.AddTensionR(Util.Random(360));
					}
				}
			}
			list3_ = new int[apdat_.characters_.Length];
			java.util.Vector vector2 = new java.util.Vector();
			// With arg1_ 0, list1_ is rebuilt into sections: -10 followed by flag-4 characters,
			// then -15 followed by flag-8 characters. select_ 1 starts past the first header.
			if (arg1_ == 0)
			{
				if (num6 > 0)
				{
					vector2.AddElement(new java.lang.JInteger(-10));
					for (int i = 0; i < list1_.Length; i++)
					{
						if (apdat_.characters_[list1_[i]].Check(4L))
						{
							vector2.AddElement(new java.lang.JInteger(list1_[i]));
						}
					}
				}
				if (num7 > 0)
				{
					vector2.AddElement(new java.lang.JInteger(-15));
					for (int i = 0; i < list1_.Length; i++)
					{
						if (apdat_.characters_[list1_[i]].Check(8L))
						{
							vector2.AddElement(new java.lang.JInteger(list1_[i]));
						}
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(vector2);
				select_ = 1;
			}
			vector2 = new java.util.Vector();
			vector2.AddElement(new java.lang.JInteger(3));
			vector2.AddElement(new java.lang.JInteger(1));
			vector2.AddElement(new java.lang.JInteger(5));
			for (int i = 0; i < list1_.Length; i++)
			{
				if (list1_[i] >= 0)
				{
					if (apdat_.characters_[list1_[i]].GetSkillSlots().Length > 1)
					{
						vector2.AddElement(new java.lang.JInteger(6));
						break;
					}
				}
			}
			tabs_ = apdat_.IntegerVectorToIntAry(vector2);
			// Event 206 fires once, when there is at least one non-flag-4 character, and receives
			// the mechanic limit as text.
			if (!apdat_.CheckAlreadyEvent(206))
			{
				if (num7 > 0)
				{
					apdat_.ExecEvent(206, "" + apdat_.GetMechanicMax(), null);
				}
			}
			// The text joins a count message for each non-empty group, with a separator between
			// them. Event 256 is used when arg1_ is 2 and there are no non-flag-4 characters;
			// otherwise 203 is used.
			if (!apdat_.CheckAlreadyEvent(203) && !apdat_.CheckAlreadyEvent(256))
			{
				string text = string.Empty;
				if (num6 > 0)
				{
					text += MyFormBase.LT("", (long)num6);
				}
				if (num7 > 0)
				{
					if (num6 > 0)
					{
						text += MyFormBase.LT("と、");
					}
					text += MyFormBase.LT("", (long)num7);
				}
				if (arg1_ == 2 && num7 == 0)
				{
					apdat_.ExecEvent(256, text, null);
				}
				else
				{
					apdat_.ExecEvent(203, text, null);
				}
			}
			apdat_.ClearTouchGuide(17);
		}
	}
}
