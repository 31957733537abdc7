/*
 * Builds closing side meshes over open boundary loops by filling each loop with rings of triangles
 * that shrink toward the loop's centroid, then moving the non-boundary vertices. The constructor
 * averages the input mesh vertices to get a center. For each non-empty boundary list it runs the
 * ComputableMesh overload of GetherRepair and then GetherRepair_old. It orients the first result
 * against that center and merges the second results into sideMesh. Every GetherRepair variant
 * builds the same ring-and-fan topology and differs only in how interior vertices are moved
 * afterward, and the first two variants append points to the caller's list.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using cymeTo.Core;
using cymeTo.Outsource.MeshAlgorithm;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace cymeTo.StaticGingiva
{
	/// <summary>
	/// Triangulationクラスは左右のメッシュの境界点列を元に、境界を持たないサイド面を形成する
	/// </summary>
	class Triangulation
	{
		/// <summary>
		/// Set from the constructor's mesh argument.
		/// </summary>
		private ComputableMesh originalMesh;
		/// <summary>
		/// Result of the ComputableMesh GetherRepair for the left boundary, possibly with its
		/// normal flipped; null when the left boundary list is empty.
		/// </summary>
		private ComputableMesh leftMesh;
		/// <summary>
		/// Result of the ComputableMesh GetherRepair for the right boundary, possibly with its
		/// normal flipped; null when the right boundary list is empty.
		/// </summary>
		private ComputableMesh rightMesh;

		/// <summary>
		/// GetherRepair_old result: the right or left mesh alone when only one exists, both merged
		/// when both exist, and null when both boundary lists are empty.
		/// </summary>
		public Mesh sideMesh;

		/// <summary>
		/// boundaryright and boundaryleft are extended in place by the calls below.
		/// interRightPoints and interLeftPoints return the points bridging each loop's last point
		/// back to its first, or stay empty when the matching list is empty.
		/// </summary>
		public Triangulation(ComputableMesh mesh, List<Point3D> boundaryright, List<Point3D> boundaryleft,out List<Point3D> interRightPoints , out List<Point3D> interLeftPoints)
		{
			try
			{
				//Triangulationの操作開始時の座標せんたー
				Point3D originalCenter = new Point3D((double)0, (double)0, (double)0);
				// Plain average of all input vertices, used as the reference point for the
				// orientation checks below.
				for (int z = 0, i = (int)(mesh.Vertices.Length); z < i; z++)
				{
					originalCenter += (mesh.Vertices[z]);
				}
				originalCenter = (Point3D)(originalCenter / mesh.Vertices.Length);

				//サイドメッシュの作成
				interRightPoints = new List<Point3D>();
				interLeftPoints = new List<Point3D>();
				
				//オブジェクトフィールドの初期化
				this.originalMesh = mesh;

				// The same average again, passed to both GetherRepair variants as their Center
				// argument.
				Point3D centerPoint = new Point3D(0, 0, 0);
				for (int i = 0; i < mesh.Vertices.Length; i++)
				{
					centerPoint += mesh.Vertices[i];
				}
				centerPoint = (Point3D)(centerPoint / mesh.Vertices.Length);
				
				Mesh rightSideMesh;
				Mesh leftSideMesh;

				rightSideMesh = null;
					
				if (boundaryright.Count == 0)
				{
					this.rightMesh = null;
					rightSideMesh = null;
				}
				else
				{
					// GetherRepair runs first and appends closing points to boundaryright, so
					// GetherRepair_old sees the extended list. There the gap from the last point
					// back to the first is shorter than the mean segment, so its analyse is 0 and
					// it adds nothing more.
					this.rightMesh = GetherRepair(boundaryright, centerPoint,out interRightPoints, true);
					rightSideMesh = GetherRepair_old(boundaryright, centerPoint, true);

					//外向きのメッシュになっているか
					//すべての三角形で外向きかそうでないか判定を行えばよいが、一つだけでいい
					IndexTriangle triangle = rightMesh.Triangles[rightMesh.Triangles.Length / 2];
					// The normal is the cross product of the two edges leaving V1, so its
					// direction follows the V1-V2-V3 winding of the middle triangle.
					Vector3D v1 = new Vector3D(rightMesh.Vertices[triangle.V1], rightMesh.Vertices[triangle.V2]);
					Vector3D v2 = new Vector3D(rightMesh.Vertices[triangle.V1], rightMesh.Vertices[triangle.V3]);
					v1.Normalize();
					v2.Normalize();
					Vector3D normal = Vector3D.Cross(v1, v2);
					// This vector runs from the triangle's first vertex to the mesh centroid, so
					// an angle under 90 degrees means the normal faces the centroid, and the mesh
					// is flipped.
					Vector3D outward = new Vector3D(rightMesh.Vertices[triangle.V1], originalCenter);
					outward.Normalize();
					if (Vector3D.AngleBetween(normal, outward) < Math.PI / 2)
					{
						rightMesh.Mesh.FlipNormal();
					}
				}
				if (boundaryleft.Count == 0)
				{
					this.leftMesh = null;
					leftSideMesh = null;
				}
				else
				{
					this.leftMesh = GetherRepair(boundaryleft, centerPoint, out interLeftPoints, false);
					leftSideMesh = GetherRepair_old(boundaryleft,centerPoint, false);

					//外向きのメッシュになっているか
					//すべての三角形で外向きかそうでないか判定を行えばよいが、一つだけでいい
					IndexTriangle triangle = leftMesh.Triangles[leftMesh.Triangles.Length / 2];
					// Same single-triangle check as for the right side, applied to the left
					// result.
					Vector3D v1 = new Vector3D(leftMesh.Vertices[triangle.V1], leftMesh.Vertices[triangle.V2]);
					Vector3D v2 = new Vector3D(leftMesh.Vertices[triangle.V1], leftMesh.Vertices[triangle.V3]);
					v1.Normalize();
					v2.Normalize();
					Vector3D normal = Vector3D.Cross(v1, v2);
					Vector3D outward = new Vector3D(leftMesh.Vertices[triangle.V1], originalCenter);
					outward.Normalize();
					if (Vector3D.AngleBetween(normal, outward) < Math.PI / 2)
					{
						leftMesh.Mesh.FlipNormal();
					}
				}

				// When both lists are empty, leftSideMesh is null and so is sideMesh.
				if (rightSideMesh == null)
				{
					this.sideMesh = leftSideMesh;
				}
				else if (leftSideMesh == null)
				{
					this.sideMesh = rightSideMesh;
				}
				else
				{
					// Both sides exist, so their GetherRepair_old meshes are combined into one.
					sideMesh = ComputableMesh.MergeMesh_(new Mesh [] {rightSideMesh,leftSideMesh});
				}
				
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 境界点列から中心に向かって層状に三角形を張り、内部の頂点を境界点の距離の重み付き平均で外側に配置したメッシュを作る
		/// </summary>
		/// <param name="bound"></param>
		/// <param name="Center"></param>
		/// <returns></returns>
		public static Mesh GetherRepair_old(List<Point3D> bound, Point3D Center, bool flipNOrmal)
		{
			// Fills the loop in bound with rings and a center fan. It then pushes every
			// non-boundary vertex along its direction from Center to a radius interpolated from
			// the boundary radii, plus a small random offset. Returns null for two or fewer
			// points; otherwise it appends closing points to bound itself.
			try
			{
				//境界がない場合はメッシュを返さない
				if (bound.Count <= 2)
				{
					return null;
				}

				//境界は「ギザギザ」の状態にあるので、平均線分の長さを使って頂点（端点・境界点）を増やして滑らかにする
				#region
				double length = 0;
				// length is the mean segment length of the open polyline; the segment from the
				// last point back to the first is not included.
				for (int i = 0; i < bound.Count - 1; i++)
				{
					length += bound[i].DistanceTo(bound[i + 1]);
				}
				length /= (bound.Count - 1);
				//境界端点間が刻まれるべき個数
				int analyse = (int)(Math.Floor(bound[0].DistanceTo(bound[bound.Count - 1]) / length));
				Vector3D VecAddBound = new Vector3D(bound[bound.Count - 1], bound[0]);
				VecAddBound.Normalize();
				for (int i = 1; i <= analyse; i++)
				{
					// Each new point starts from the current last element, so the steps chain
					// along VecAddBound.
					bound.Add(new Point3D(bound[bound.Count - 1].X, bound[bound.Count - 1].Y, bound[bound.Count - 1].Z) + VecAddBound * length);
				}
				#endregion

				//上位３次元の中で頂点ナンバリング
				#region
				List<Point3D> vertex = new List<Point3D>();
				// Maps each distinct point to a vertex index in order of first appearance; equal
				// points share one index, so triangles are built through this map rather than
				// through list positions.
				Dictionary<Point3D, int> SearchIndex = new Dictionary<Point3D, int>(); 
				for (int i = 0; i < bound.Count; i++)
				{
					vertex.Add(bound[i]);
					if (!SearchIndex.ContainsKey(bound[i]))
					{
						SearchIndex.Add(bound[i], SearchIndex.Count);
					}
				}
				#endregion

				//境界点列の中心を求める
				#region
				Point3D centerPoint = new Point3D(0, 0, 0);
				for (int i = 0; i < bound.Count; i++)
				{
					centerPoint += bound[i];
				}
				// Average of the loop points including the added closing points; it becomes the
				// apex of the final fan.
				centerPoint = (Point3D)(centerPoint / bound.Count);
				#endregion

				//centerPointとの距離を求める
				#region
				double distance = bound[0].DistanceTo(centerPoint);
				// distance ends as the largest point-to-centroid distance.
				for (int i = 0; i < bound.Count; i++)
				{
					if (distance < bound[i].DistanceTo(centerPoint))
					{
						distance = bound[i].DistanceTo(centerPoint);
					}
				}
				#endregion

				//lengthサイズの三角形メッシュの行き着く深さ レイヤー数

				int layers = (int)(Math.Floor(distance / length)) + 1;
				
				// layers = floor(max radius / length) + 1. Example: radius 4.2 and length 1.0 give
				// 5 layers: rings at 1/5, 2/5, 3/5 and 4/5 of the way from each boundary point to
				// centerPoint, then a fan to centerPoint.
				List<Point3D> currentLine = new List<Point3D>();
				List<Vector3D> XYtoZ = new List<Vector3D>();
				List<IndexTriangle> triangle = new List<IndexTriangle>();

				//XYtoZを求める
				for (int i = 0; i < bound.Count; i++)
				{
					// Each entry is the full vector from a boundary point to centerPoint; ring k
					// sits k/layers along it, so every ring keeps the boundary's point count and
					// order.
					XYtoZ.Add(new Vector3D(bound[i], centerPoint));
				}
				
				for (int i = 0; i < bound.Count; i++)
				{
					currentLine.Add(bound[i]);
				}
				for (int n = 0; n < layers; n++)
				{
					// Every layer but the last adds a ring; the last closes the hole with a fan.
					if (n != layers - 1)
					{
						//次の段の読むを作る
						List<Point3D> nextLine = new List<Point3D>();
						for (int i = 0; i < currentLine.Count; i++)
						{
							nextLine.Add(new Point3D(currentLine[i].X, currentLine[i].Y, currentLine[i].Z) + XYtoZ[i] * (1 / (double)layers));
							vertex.Add(nextLine[i]);
							if (!SearchIndex.ContainsKey(nextLine[i]))
							{
								SearchIndex.Add(nextLine[i], SearchIndex.Count);
							}
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							// The index wraps from the last point to the first, closing each strip
							// into a loop.
							int next = i + 1;
							if (next == currentLine.Count)
							{
								next -= currentLine.Count;
							}
							// Two triangles per segment per ring step, so a ring step adds 2 ×
							// count triangles and the fan adds count more.
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[nextLine[next]]));
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[nextLine[next]], SearchIndex[nextLine[i]]));
						}
						currentLine = nextLine;
					}
					else
					{
						vertex.Add(centerPoint);
						if (!SearchIndex.ContainsKey(centerPoint))
						{
							SearchIndex.Add(centerPoint, SearchIndex.Count);
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == (currentLine.Count))
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[centerPoint]));
						}
					}
				}
				// Rebuilds the vertex array from the index map so each triangle index addresses
				// its point.
				Point3D[] vertexXYZ = new Point3D[SearchIndex.Count];
				foreach (Point3D point in SearchIndex.Keys)
				{
					vertexXYZ[SearchIndex[point]] = point;
				}

				//延伸する順を計算
				Dictionary<Point3D, double> rankingEXTEND = new Dictionary<Point3D, double>();
				// Records each distinct boundary point's distance to the Center argument, not to
				// centerPoint; these points are not moved.
				for (int i = 0; i < bound.Count; i++)
				{
					if (!rankingEXTEND.ContainsKey(bound[i]))
					{
						rankingEXTEND.Add(bound[i], bound[i].DistanceTo(Center));
					}
				}
				Random rand = new Random();
				for (int i = 0; i < vertexXYZ.Length; i++)
				{
					// Only vertices absent from the boundary map are moved, which keeps the loop
					// fixed.
					if (!rankingEXTEND.ContainsKey(vertexXYZ[i]))
					{
						//vertexXYZ[i]からの各点の距離を計算
						Dictionary<Point3D, double> DIS = new Dictionary<Point3D, double>();
						foreach (Point3D point in rankingEXTEND.Keys)
						{
							// Weights are 1/d³ to each boundary point, so nearby boundary points
							// dominate.
							DIS.Add(point, (1) / (point.DistanceTo(vertexXYZ[i]) * point.DistanceTo(vertexXYZ[i]) * point.DistanceTo(vertexXYZ[i])));
						}
						double totalDis = 0;
						foreach (double tmp in DIS.Values)
						{
							totalDis += tmp;
						}
						double AVERAGE = 0;
						foreach (Point3D point in rankingEXTEND.Keys)
						{
							// Example: boundary radii 10 and 12 at distances 1 and 2 give weights
							// 1 and 0.125, so AVERAGE = (10 + 1.5) / 1.125 ≈ 10.22.
							AVERAGE += rankingEXTEND[point] * DIS[point] / totalDis;
						}
						Vector3D diff = new Vector3D(Center, vertexXYZ[i]);
						diff.Normalize();
						// All three components come from NextDouble and are nonnegative; after
						// normalizing, the offset below is 5% of length.
						Vector3D diff2 = new Vector3D(rand.NextDouble(), rand.NextDouble(), rand.NextDouble());
						diff2.Normalize();
						// The vertex keeps only its direction from Center; its distance from
						// Center becomes AVERAGE before the jitter.
						vertexXYZ[i] = new Point3D(Center.X, Center.Y, Center.Z) + diff * AVERAGE + diff2 * length * 0.05;
					}
				}
				Mesh mesh = new Mesh(vertexXYZ, triangle.ToArray());

				// The constructor passes true for the right side and false for the left.
				if (flipNOrmal)
				{
					mesh.FlipOutward();
				}

				return mesh;
				
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// 内側からレイヤー化させてからサイドメッシュを貼り付ける
		/// </summary>
		public static ComputableMesh GetherRepair(List<Point3D> bound, Point3D Center, out List<Point3D> interPoints,  bool flipNOrmal)
		{
			try
			{
				// Same ring-and-fan build as GetherRepair_old, but it records the closing points
				// in interPoints and moves each interior vertex 2 × length toward Center instead
				// of interpolating radii. Returns null with an empty interPoints for two or fewer
				// points.
				interPoints = new List<Point3D>();
				//境界がない場合はメッシュを返さない
				if (bound.Count <= 2)
				{
					return null;
				}

				//境界は「ギザギザ」の状態にあるので、平均線分の長さを使って頂点（端点・境界点）を増やして滑らかにする
				#region
				double length = 0;
				for (int i = 0; i < bound.Count - 1; i++)
				{
					length += bound[i].DistanceTo(bound[i + 1]);
				}
				length /= (bound.Count - 1);
				//境界端点間が刻まれるべき個数
				int analyse = (int)(Math.Floor(bound[0].DistanceTo(bound[bound.Count - 1]) / length));
				Vector3D VecAddBound = new Vector3D(bound[bound.Count - 1], bound[0]);
				VecAddBound.Normalize();
				// interPoints starts with the original last point, then holds every added point in
				// order, and ends with bound[0]; analyse 3 gives five entries.
				interPoints.Add(bound[bound.Count-1]);
				for (int i = 1; i <= analyse; i++)
				{
					bound.Add(new Point3D(bound[bound.Count - 1].X, bound[bound.Count - 1].Y, bound[bound.Count - 1].Z) + VecAddBound * length);
					interPoints.Add(bound[bound.Count - 1]);
				}
				interPoints.Add(bound[0]);
				#endregion

				//上位３次元の中で頂点ナンバリング
				#region
				List<Point3D> vertex = new List<Point3D>();
				Dictionary<Point3D, int> SearchIndex = new Dictionary<Point3D, int>();
				for (int i = 0; i < bound.Count; i++)
				{
					vertex.Add(bound[i]);
					if (!SearchIndex.ContainsKey(bound[i]))
					{
						SearchIndex.Add(bound[i], SearchIndex.Count);
					}
				}
				#endregion

				//境界点列の中心を求める
				#region
				Point3D centerPoint = new Point3D(0, 0, 0);
				for (int i = 0; i < bound.Count; i++)
				{
					centerPoint += bound[i];
				}
				centerPoint = (Point3D)(centerPoint / bound.Count);
				#endregion

				//centerPointとの距離を求める
				#region
				double distance = bound[0].DistanceTo(centerPoint);
				for (int i = 0; i < bound.Count; i++)
				{
					if (distance < bound[i].DistanceTo(centerPoint))
					{
						distance = bound[i].DistanceTo(centerPoint);
					}
				}
				#endregion

				//lengthサイズの三角形メッシュの行き着く深さ レイヤー数

				int layers = (int)(Math.Floor(distance / length)) + 1;
				
				List<Point3D> currentLine = new List<Point3D>();
				List<Vector3D> XYtoZ = new List<Vector3D>();
				List<IndexTriangle> triangle = new List<IndexTriangle>();

				//XYtoZを求める
				for (int i = 0; i < bound.Count; i++)
				{
					XYtoZ.Add(new Vector3D(bound[i], centerPoint));
				}
				
				for (int i = 0; i < bound.Count; i++)
				{
					currentLine.Add(bound[i]);
				}
				for (int n = 0; n < layers; n++)
				{
					if (n != layers - 1)
					{
						//次の段の読むを作る
						List<Point3D> nextLine = new List<Point3D>();
						for (int i = 0; i < currentLine.Count; i++)
						{
							nextLine.Add(new Point3D(currentLine[i].X, currentLine[i].Y, currentLine[i].Z) + XYtoZ[i] * (1 / (double)layers));
							vertex.Add(nextLine[i]);
							if (!SearchIndex.ContainsKey(nextLine[i]))
							{
								SearchIndex.Add(nextLine[i], SearchIndex.Count);
							}
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == currentLine.Count)
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[nextLine[next]]));
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[nextLine[next]], SearchIndex[nextLine[i]]));
						}
						currentLine = nextLine;
					}
					else
					{
						vertex.Add(centerPoint);
						if (!SearchIndex.ContainsKey(centerPoint))
						{
							SearchIndex.Add(centerPoint, SearchIndex.Count);
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == (currentLine.Count))
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[centerPoint]));
						}
					}
				}
				Point3D[] vertexXYZ = new Point3D[SearchIndex.Count];
				foreach (Point3D point in SearchIndex.Keys)
				{
					vertexXYZ[SearchIndex[point]] = point;
				}

				//延伸する順を計算
				Dictionary<Point3D, double> rankingEXTEND = new Dictionary<Point3D, double>();
				// Boundary points go into this map only so they can be skipped below; the stored
				// distances are not read.
				for (int i = 0; i < bound.Count; i++)
				{
					if (!rankingEXTEND.ContainsKey(bound[i]))
					{
						rankingEXTEND.Add(bound[i], bound[i].DistanceTo(Center));
					}
				}
				for (int i = 0; i < vertexXYZ.Length; i++)
				{
					if (!rankingEXTEND.ContainsKey(vertexXYZ[i]))
					{
						// diff points from Center to the vertex, so subtracting 2 × length moves
						// it toward Center; a vertex closer than that ends up past Center on the
						// opposite side.
						Vector3D diff = new Vector3D(Center, vertexXYZ[i]);
						diff.Normalize();
						vertexXYZ[i] = vertexXYZ[i] - diff * length * 2;
					}
				}
				Mesh mesh = new Mesh(vertexXYZ, triangle.ToArray());

				if (flipNOrmal)
				{
					mesh.FlipOutward();
				}

				// Wrapped so the constructor can read Triangles, Vertices and Mesh from it.
				return new ComputableMesh(mesh);
				
			}
			catch(Exception e)
			{
				throw e;
			}
		}


		/// <summary>
		/// 内側からレイヤー化させてからサイドメッシュを貼り付ける
		/// </summary>
		public static Mesh GetherRepair(List<Point3D> bound, Point3D twistCenter , double ratio)
		{
			// Same topology, but bound is not extended, so it is not modified, and length is
			// scaled by ratio before the layer count is taken. Interior radii are interpolated
			// from boundary distances to twistCenter2, and the result is never flipped.
			try
			{
				//境界がない場合はメッシュを返さない
				if (bound.Count <= 2)
				{
					return null;
				}

				//境界は「ギザギザ」の状態にあるので、平均線分の長さを使って頂点（端点・境界点）を増やして滑らかにする
				Plane plane = Utility.FitPlane(bound);
				// twistCenter2 is twistCenter moved twice its distance from the fitted plane along
				// -AxisZ.
				Point3D twistCenter2 = twistCenter - 2 * plane.AxisZ * twistCenter.DistanceTo(plane);
				Point3D inter;
				// If Utility.LinePlaneIntersection reports no crossing between the two points, the
				// offset is taken along +AxisZ instead.
				if (!Utility.LinePlaneIntersection(twistCenter, twistCenter2, plane.Equation, out inter))
				{
					twistCenter2 = twistCenter + 2 * plane.AxisZ * twistCenter.DistanceTo(plane);
				}
				#region
				double length = 0;
				for (int i = 0; i < bound.Count - 1; i++)
				{
					length += bound[i].DistanceTo(bound[i + 1]);
				}
				length /= (bound.Count - 1);
				// ratio scales ring spacing: mean segment 2.0 and ratio 0.5 give length 1.0,
				// roughly doubling the layer count compared with ratio 1.
				length *= ratio;
				#endregion

				//上位３次元の中で頂点ナンバリング
				#region
				List<Point3D> vertex = new List<Point3D>();
				Dictionary<Point3D, int> SearchIndex = new Dictionary<Point3D, int>();
				for (int i = 0; i < bound.Count; i++)
				{
					vertex.Add(bound[i]);
					if (!SearchIndex.ContainsKey(bound[i]))
					{
						SearchIndex.Add(bound[i], SearchIndex.Count);
					}
				}
				#endregion

				//境界点列の中心を求める
				#region
				Point3D centerPoint = new Point3D(0, 0, 0);
				for (int i = 0; i < bound.Count; i++)
				{
					centerPoint += bound[i];
				}
				centerPoint = (Point3D)(centerPoint / bound.Count);
				#endregion

				//centerPointとの距離を求める
				#region
				double distance = bound[0].DistanceTo(centerPoint);
				for (int i = 0; i < bound.Count; i++)
				{
					if (distance < bound[i].DistanceTo(centerPoint))
					{
						distance = bound[i].DistanceTo(centerPoint);
					}
				}
				#endregion

				//lengthサイズの三角形メッシュの行き着く深さ レイヤー数

				int layers = (int)(Math.Floor(distance / length)) + 1;

				List<Point3D> currentLine = new List<Point3D>();
				List<Vector3D> XYtoZ = new List<Vector3D>();
				List<IndexTriangle> triangle = new List<IndexTriangle>();

				//XYtoZを求める
				for (int i = 0; i < bound.Count; i++)
				{
					XYtoZ.Add(new Vector3D(bound[i], centerPoint));
				}

				for (int i = 0; i < bound.Count; i++)
				{
					currentLine.Add(bound[i]);
				}
				for (int n = 0; n < layers; n++)
				{
					if (n != layers - 1)
					{
						//次の段の読むを作る
						List<Point3D> nextLine = new List<Point3D>();
						for (int i = 0; i < currentLine.Count; i++)
						{
							nextLine.Add(new Point3D(currentLine[i].X, currentLine[i].Y, currentLine[i].Z) + XYtoZ[i] * (1 / (double)layers));
							vertex.Add(nextLine[i]);
							if (!SearchIndex.ContainsKey(nextLine[i]))
							{
								SearchIndex.Add(nextLine[i], SearchIndex.Count);
							}
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == currentLine.Count)
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[nextLine[next]]));
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[nextLine[next]], SearchIndex[nextLine[i]]));
						}
						currentLine = nextLine;
					}
					else
					{
						vertex.Add(centerPoint);
						if (!SearchIndex.ContainsKey(centerPoint))
						{
							SearchIndex.Add(centerPoint, SearchIndex.Count);
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == (currentLine.Count))
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[centerPoint]));
						}
					}
				}
				Point3D[] vertexXYZ = new Point3D[SearchIndex.Count];
				foreach (Point3D point in SearchIndex.Keys)
				{
					vertexXYZ[SearchIndex[point]] = point;
				}

				//延伸する順を計算
				Dictionary<Point3D, double> rankingEXTEND = new Dictionary<Point3D, double>();
				for (int i = 0; i < bound.Count; i++)
				{
					if (!rankingEXTEND.ContainsKey(bound[i]))
					{
						// Boundary radii are measured from twistCenter2, which also serves as the
						// origin for repositioning below.
						rankingEXTEND.Add(bound[i], bound[i].DistanceTo(twistCenter2));
					}
				}
				Random rand = new Random();
				for (int i = 0; i < vertexXYZ.Length; i++)
				{
					if (!rankingEXTEND.ContainsKey(vertexXYZ[i]))
					{
						//vertexXYZ[i]からの各点の距離を計算
						Dictionary<Point3D, double> DIS = new Dictionary<Point3D, double>();
						foreach (Point3D point in rankingEXTEND.Keys)
						{
							DIS.Add(point, (1) / (point.DistanceTo(vertexXYZ[i]) * point.DistanceTo(vertexXYZ[i]) * point.DistanceTo(vertexXYZ[i])));
						}
						double totalDis = 0;
						foreach (double tmp in DIS.Values)
						{
							totalDis += tmp;
						}
						double AVERAGE = 0;
						foreach (Point3D point in rankingEXTEND.Keys)
						{
							AVERAGE += rankingEXTEND[point] * DIS[point] / totalDis;
						}
						Vector3D diff = new Vector3D(twistCenter2, vertexXYZ[i]);
						diff.Normalize();
						Vector3D diff2 = new Vector3D(rand.NextDouble(), rand.NextDouble(), rand.NextDouble());
						diff2.Normalize();
						// Placed at twistCenter2 plus the interpolated radius along its own
						// direction, with the same 5% jitter as GetherRepair_old.
						vertexXYZ[i] = new Point3D(twistCenter2.X, twistCenter2.Y, twistCenter2.Z) + diff * AVERAGE * 1 + diff2 * length * 0.05;
					}
				}
				Mesh mesh = new Mesh(vertexXYZ, triangle.ToArray());

				return mesh;

			}
			catch (Exception e)
			{
				throw e;
			}
		}




		/// <summary>
		/// null when the left boundary list was empty.
		/// </summary>
		public ComputableMesh LeftMesh
		{
			get { return leftMesh; }
		}

		/// <summary>
		/// null when the right boundary list was empty.
		/// </summary>
		public ComputableMesh RightMesh
		{
			get { return rightMesh; }
		}


		/// <summary>
		/// 内側の頂点をランダムにわずかにずらしたサイドメッシュの貼り付け
		/// </summary>
		public static Mesh GetherRepair(List<Point3D> bound, double ratio)
		{
			// Builds the same ring-and-fan patch without closing points or radius interpolation.
			// Boundary points stay put, and every other vertex keeps its ring position apart from
			// a small random shift; bound is not modified.
			try
			{
				//境界がない場合はメッシュを返さない
				if (bound.Count <= 2)
				{
					return null;
				}

				//境界は「ギザギザ」の状態にあるので、平均線分の長さを使って頂点（端点・境界点）を増やして滑らかにする
				#region
				double length = 0;
				for (int i = 0; i < bound.Count - 1; i++)
				{
					length += bound[i].DistanceTo(bound[i + 1]);
				}
				length /= (bound.Count - 1);
				// A smaller ratio gives shorter steps and so more layers.
				length *= ratio;
				#endregion

				//上位３次元の中で頂点ナンバリング
				#region
				List<Point3D> vertex = new List<Point3D>();
				Dictionary<Point3D, int> SearchIndex = new Dictionary<Point3D, int>();
				for (int i = 0; i < bound.Count; i++)
				{
					vertex.Add(bound[i]);
					if (!SearchIndex.ContainsKey(bound[i]))
					{
						SearchIndex.Add(bound[i], SearchIndex.Count);
					}
				}
				#endregion

				//境界点列の中心を求める
				#region
				Point3D centerPoint = new Point3D(0, 0, 0);
				for (int i = 0; i < bound.Count; i++)
				{
					centerPoint += bound[i];
				}
				centerPoint = (Point3D)(centerPoint / bound.Count);
				#endregion

				//centerPointとの距離を求める
				#region
				double distance = bound[0].DistanceTo(centerPoint);
				for (int i = 0; i < bound.Count; i++)
				{
					if (distance < bound[i].DistanceTo(centerPoint))
					{
						distance = bound[i].DistanceTo(centerPoint);
					}
				}
				#endregion

				//lengthサイズの三角形メッシュの行き着く深さ レイヤー数

				int layers = (int)(Math.Floor(distance / length)) + 1;

				List<Point3D> currentLine = new List<Point3D>();
				List<Vector3D> XYtoZ = new List<Vector3D>();
				List<IndexTriangle> triangle = new List<IndexTriangle>();

				//XYtoZを求める
				for (int i = 0; i < bound.Count; i++)
				{
					XYtoZ.Add(new Vector3D(bound[i], centerPoint));
				}

				for (int i = 0; i < bound.Count; i++)
				{
					currentLine.Add(bound[i]);
				}
				for (int n = 0; n < layers; n++)
				{
					if (n != layers - 1)
					{
						//次の段の読むを作る
						List<Point3D> nextLine = new List<Point3D>();
						for (int i = 0; i < currentLine.Count; i++)
						{
							nextLine.Add(new Point3D(currentLine[i].X, currentLine[i].Y, currentLine[i].Z) + XYtoZ[i] * (1 / (double)layers));
							vertex.Add(nextLine[i]);
							if (!SearchIndex.ContainsKey(nextLine[i]))
							{
								SearchIndex.Add(nextLine[i], SearchIndex.Count);
							}
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == currentLine.Count)
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[nextLine[next]]));
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[nextLine[next]], SearchIndex[nextLine[i]]));
						}
						currentLine = nextLine;
					}
					else
					{
						vertex.Add(centerPoint);
						if (!SearchIndex.ContainsKey(centerPoint))
						{
							SearchIndex.Add(centerPoint, SearchIndex.Count);
						}
						for (int i = 0; i < currentLine.Count; i++)
						{
							int next = i + 1;
							if (next == (currentLine.Count))
							{
								next -= currentLine.Count;
							}
							triangle.Add(new IndexTriangle(SearchIndex[currentLine[i]], SearchIndex[currentLine[next]], SearchIndex[centerPoint]));
						}
					}
				}
				Point3D[] vertexXYZ = new Point3D[SearchIndex.Count];
				foreach (Point3D point in SearchIndex.Keys)
				{
					vertexXYZ[SearchIndex[point]] = point;
				}

				//境界上の点は動かさない
				Dictionary<Point3D, int> boundaryPoints = new Dictionary<Point3D, int>();
				// Used only as a membership set; the stored 0 is never read.
				for (int i = 0; i < bound.Count; i++)
				{
					if (!boundaryPoints.ContainsKey(bound[i]))
					{
						boundaryPoints.Add(bound[i], 0);
					}
				}
				Random rand = new Random();
				for (int i = 0; i < vertexXYZ.Length; i++)
				{
					if (!boundaryPoints.ContainsKey(vertexXYZ[i]))
					{
						// Nonnegative components, as in the other variants.
						Vector3D randomDirection = new Vector3D(rand.NextDouble(), rand.NextDouble(), rand.NextDouble());
						randomDirection.Normalize();
						Point3D original = new Point3D(vertexXYZ[i].X, vertexXYZ[i].Y, vertexXYZ[i].Z);
						// Dividing by ratio undoes the scaling, so the shift is 5% of the unscaled
						// mean segment. Example: mean 2.0 and ratio 0.5 give length 1.0 and a
						// shift of 1.0 × 0.05 / 0.5 = 0.1.
						vertexXYZ[i] = original + randomDirection * length * 0.05 / ratio;
					}
				}
				Mesh mesh = new Mesh(vertexXYZ, triangle.ToArray());

				return mesh;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
	}
}
