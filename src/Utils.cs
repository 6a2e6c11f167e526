/*
 * Static helpers for geometry on PointF values (distances, angles, areas, distance to a segment),
 * a tolerance-based double comparison, password-based string encryption, and a hit test for a
 * timeline arrow. EncryptString and DecryptString both get their key and IV from
 * GenerateKeyFromPassword. Because that derivation is deterministic, text encrypted with a
 * password decrypts only with that same password.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace MicroViewer
{
    class Utils
    {
        // The smallest positive normal double.
        const double MinNormal = 2.2250738585072014E-308;

        /// <summary>
        /// Compares by relative error; for example, 1.0 and 1.0000001 with epsilon 1e-6 give diff
        /// 1e-7 over a sum near 2, about 5e-8, so the result is true. When either value is zero the
        /// threshold shrinks to epsilon times MinNormal, so NearlyEqual(0, 1e-10, 1e-6) is false.
        /// </summary>
        public static bool NearlyEqual(double a, double b, double epsilon)
        {
            double absA = Math.Abs(a);
            double absB = Math.Abs(b);
            double diff = Math.Abs(a - b);

            if (a == b) { // shortcut, handles infinities
                return true;
            } else if (a == 0 || b == 0 || diff < MinNormal) {
                // a or b is zero
                // relative error is less meaningful here
                return diff < (epsilon * MinNormal);
            } else { // use relative error
                return diff / (absA + absB) < epsilon;
            }
        }
        /// <summary>
        /// Same computation as LineLength.
        /// </summary>
        public static double Distance(PointF pt1, PointF pt2) 
        {
                double dx = pt1.X - pt2.X;
                double dy = pt1.Y - pt2.Y;
                return Math.Sqrt(dx*dx + dy*dy);
        }

        /// <summary>
        /// Angle in degrees at the vertex pt2, between the rays to pt1 and pt3, ranging from 0 to
        /// 180; (1,0),(0,0),(0,1) gives a dot product of 0, hence 90. If pt1 or pt3 equals pt2, the
        /// division is 0/0 and the result is NaN.
        /// </summary>
        public static double Angle(PointF pt1, PointF pt2, PointF pt3)
        {
	        PointF v1 = new PointF();
	        v1.X = pt1.X - pt2.X;
	        v1.Y = pt1.Y - pt2.Y;

	        PointF v2 = new PointF();
	        v2.X = pt3.X - pt2.X;
	        v2.Y = pt3.Y - pt2.Y;

	        double N = Math.Sqrt(v1.X * v1.X + v1.Y * v1.Y);
	        double M = Math.Sqrt(v2.X * v2.X + v2.Y * v2.Y);
	        double dot = v1.X * v2.X + v1.Y * v2.Y;

	        double theta = (180 / Math.PI) * Math.Acos(dot / (N * M));

	        return theta;
        }

        public static double LineLength(PointF pt1, PointF pt2)
        {
                double dx = pt1.X - pt2.X;
                double dy = pt1.Y - pt2.Y;

                return Math.Sqrt(dx*dx + dy*dy);
        }

        /// <summary>
        /// Area of the ellipse inscribed in the box with corners pt1 and pt2, positive whichever
        /// corner comes first: pi times the two half extents.
        /// </summary>
        public static double CircleArea(PointF pt1, PointF pt2)
        {
	        double Width = Math.Abs(pt1.X - pt2.X);
	        double Height = Math.Abs(pt1.Y - pt2.Y);

            // For example, corners (0,0) and (4,2) give pi*4*2/4 = 2*pi, the same as pi times the
            // half extents 2 and 1.
            return Math.PI * Width * Height / 4.0;
        }

        /// <summary>
        /// Positive whichever corner comes first.
        /// </summary>
        public static double RectArea(PointF pt1, PointF pt2)
        {
	        double Width = Math.Abs(pt1.X - pt2.X);
	        double Height = Math.Abs(pt1.Y - pt2.Y);

	        return Width * Height;
        }

        /// <summary>
        /// Distance from pt3 to the segment pt1-pt2, with the nearest point on the segment returned
        /// in closestPt.
        /// </summary>
        public static Double LineDist(PointF pt1, PointF pt2, PointF pt3, out PointF closestPt)
        {
	        float dx = pt2.X - pt1.X;
	        float dy = pt2.Y - pt1.Y;

	        // A zero-length segment is treated as the single point pt1.
	        if (dx == 0 && dy == 0)
	        {
		        closestPt = pt1;
		        dx = pt3.X - pt1.X;
		        dy = pt3.Y - pt1.Y;

		        return Math.Sqrt(dx * dx + dy * dy);
	        }

	        // t is pt3's projection along the segment, 0 at pt1 and 1 at pt2; for pt1 (0,0), pt2
	        // (10,0), pt3 (4,3), t = 40/100 = 0.4, so the closest point is (4,0) and the distance
	        // is 3.
	        float t = ((pt3.X - pt1.X) * dx + (pt3.Y - pt1.Y) * dy) / (dx * dx + dy * dy);

	        // Projections outside 0..1 clamp to the nearer endpoint; pt3 (-2,1) gives t -0.2, so
	        // the distance is measured to pt1, sqrt(5).
	        if (t < 0)
	        {
		        closestPt = new PointF(pt1.X, pt1.Y);
		        dx = pt3.X - pt1.X;
                dy = pt3.Y - pt1.Y;
	        }
	        else if ( t > 1 )
	        {
		        closestPt = new PointF(pt2.X, pt2.Y);
                dx = pt3.X - pt2.X;
                dy = pt3.Y - pt2.Y;
	        }
	        else
	        {
		        closestPt = new PointF(pt1.X + t * dx, pt1.Y + t * dy);
		        dx = pt3.X - closestPt.X;
		        dy = pt3.Y - closestPt.Y;
	        }

	        return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double PolygonArea(List<PointF> ptList)
        {
            // Sums trapezoids over consecutive pairs only, with no edge from the last point back
            // to the first, so a closed shape must end with its first point repeated. For example,
            // the square (0,0),(1,0),(1,1),(0,1),(0,0) sums to -2, and -2/2 gives 1 after Abs. An
            // empty list makes Take(-1) yield nothing, so the area is 0.
            return Math.Abs(ptList.Take(ptList.Count - 1)
                .Select((p, i) => (ptList[i + 1].X - p.X) * (ptList[i + 1].Y + p.Y))
                .Sum() / 2.0);
        }
        // Following two are for encrypt/decrypt a string.
        public static string EncryptString(string sourceString, string password)
        {
            //RijndaelManagedオブジェクトを作成
            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] key, iv;
            // Uses the KeySize and BlockSize defaults of RijndaelManaged; the same password always
            // yields the same key and IV, so equal text and password give equal output.
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            //文字列をバイト型配列に変換する
            byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(sourceString);

            //対称暗号化オブジェクトの作成
            ICryptoTransform encryptor = rijndael.CreateEncryptor();
            //バイト型配列を暗号化する
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //リソースを解放する
            encryptor.Dispose();

            //バイト型配列をBase64で文字列に変更して結果を返す
            return System.Convert.ToBase64String(encBytes);
        }

        /// <summary>
        /// Reverses EncryptString: decodes the Base64, decrypts with the key and IV derived from
        /// the password, then decodes the bytes as UTF-8.
        /// </summary>
        public static string DecryptString(string sourceString, string password)
        {
            //Rijndael
            RijndaelManaged rijndael = new RijndaelManaged();

            byte[] key, iv;
            GenerateKeyFromPassword(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            //文字列をバイト型配列に戻す
            byte[] strBytes = System.Convert.FromBase64String(sourceString);

            //対象復号化オブジェクトを作成
            ICryptoTransform decryptor = rijndael.CreateDecryptor();
            //バイト配列を復号化する
            //破損するかパスワードが間違っていると例外が発生する
            byte[] decBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            //リソースを解放する
            decryptor.Dispose();

            //バイト配列を文字列に戻して返す
            return System.Text.Encoding.UTF8.GetString(decBytes);
        }

        /// <summary>
        /// Converts sizes in bits to byte counts, for example 256 bits to 32 bytes and 128 bits to
        /// 16 bytes. The salt and iteration count are constants, so the derivation depends only on
        /// the password.
        /// </summary>
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {

            //パスワードから共有鍵と初期化ベクタを作成

            byte[] salt = System.Text.Encoding.UTF8.GetBytes("saltは必ず8バイト以上");

            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);

            deriveBytes.IterationCount = 1000;

            key = deriveBytes.GetBytes(keySize / 8);

            // The IV comes from the same stream right after the key, so swapping these two calls
            // would change both values and break decryption of earlier output.
            iv = deriveBytes.GetBytes(blockSize / 8);

        }
        /// <summary>
        /// pt is in bgCtrl's coordinates, and only X is shifted into the shared parent's
        /// coordinates. The arrow's Location.X acts as its centre, and a hit also needs pt.Y in
        /// bgCtrl's lower half. For example, bgCtrl at X 100 with pt (50,30) gives X 150, which
        /// falls inside [150,170) for an arrow at 160 of width 20.
        /// </summary>
        public static bool IsOnTimelineArrow(Control bgCtrl, Control pictureBoxTimelineArrow, Point pt)
        {
            int X = bgCtrl.Location.X + pt.X;
            int Half = pictureBoxTimelineArrow.Width / 2;

            return pictureBoxTimelineArrow.Location.X - Half <= X &&
                X < pictureBoxTimelineArrow.Location.X + Half &&
                bgCtrl.Height / 2 <= pt.Y && pt.Y < bgCtrl.Height;
        }

    }
}
