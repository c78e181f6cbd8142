/*
 * Draws a pie-shaped beam sector on a WPF Panel and turns raw float pairs into BeamCoord values. A
 * float array is copied into bytes, marshalled into a BeamCoord, and then BeemCreator turns its
 * direction and width angles into a PathGeometry wedge whose tip is at the panel's horizontal
 * middle. BeemCreator keeps the last coordinate passed in, so PrintBeam() with no arguments can
 * redraw it. It also tracks whether its panel has been emptied. Every draw clears all of the
 * panel's children, so the panel holds nothing but the beam.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.InteropServices;

namespace AlriNo
{
    public class VoiceBeam
    {
        /// <summary>
        /// Marshalling fills the fields in declaration order, giving 8 bytes: the first float
        /// becomes directionAngle and the second becomes widthAngle.
        /// </summary>
        public struct BeamCoord
        {
            public float directionAngle; 
            public float widthAngle;
        };

        /// <summary>
        /// Copies the raw bytes at 4 bytes per float in the platform's byte order, so {90f, 60f}
        /// gives 8 bytes.
        /// </summary>
        public static byte[] FloatArrayToByte(float[] floatArray)
        {
            byte[] byteArray = new byte[floatArray.Length * 4];
            Buffer.BlockCopy(floatArray, 0, byteArray, 0, byteArray.Length);
            return byteArray;
        }

        public class BeemCreator
        {
            private Panel m_Panel;
            private string m_Color = "#FF00A3EB";
            private double m_Opacity = 0.5;       // 扇形透明度 0.0～1.0

            /// <summary>
            /// Both angles stay zero until a PrintBeam overload with arguments runs, so PrintBeam()
            /// called before that draws a zero-width wedge.
            /// </summary>
            private BeamCoord m_LastBeamCoord;

            /// <summary>
            /// Each draw sets this to false, so ClearBeam touches the panel only when something has
            /// been drawn since the last clear.
            /// </summary>
            private bool m_IsClear = true;

            /// <summary>
            /// An empty color keeps the default. Any opacity outside (0, 1], including the default
            /// 0, keeps 0.5. The color string is parsed only at draw time.
            /// </summary>
            public BeemCreator(Panel panel, string color = "", double opacity = 0)
            {
                m_Panel = panel;
                if (!string.IsNullOrEmpty(color))
                {
                    m_Color = color;
                }
                if ( opacity > 0 && opacity <= 1)
                {
                    m_Opacity = opacity;
                }
            }

            /// <summary>
            /// Returns false if either value is null, including when both are null. Angles are
            /// compared with exact float equality.
            /// </summary>
            public bool BeamCoordEquals(BeamCoord? beamCoord1, BeamCoord? beamCoord2)
            {
                if ( beamCoord1 != null && beamCoord2 != null)
                {
                    if (beamCoord1.Value.directionAngle == beamCoord2.Value.directionAngle &&
                        beamCoord1.Value.widthAngle == beamCoord2.Value.widthAngle)
                    {
                        return true;
                    }
                }
                return false;
            }

            public void ClearBeam()
            {
                if ( m_Panel != null && !m_IsClear)
                {
                    // Removes every child of the panel, not only the wedge.
                    m_Panel.Children.Clear();
                    m_IsClear = true;
                }
            }

            public void PrintBeam()
            {
                // Redraws the stored coordinate without changing it.
                BeamCoord beamCoord = m_LastBeamCoord;
                CreatePiePathAndGeometries(beamCoord.directionAngle, beamCoord.widthAngle, m_Color, m_Opacity);
            }

            public void PrintBeam(float directionAngle, float widthAngle)
            {
                BeamCoord beamCoord = new BeamCoord();
                beamCoord.directionAngle = directionAngle;
                beamCoord.widthAngle = widthAngle;

                PrintBeam(beamCoord);
            }

            /// <summary>
            /// The array needs at least two floats, because the unmarshalling copies 8 bytes. Any
            /// extra elements are ignored.
            /// </summary>
            public void PrintBeam(float[] floatArray)
            {
                BeamCoord beamCoord = GetNewBeamCoord(floatArray);
                PrintBeam(beamCoord);
            }

            public void PrintBeam(BeamCoord beamCoord)
            {
                m_LastBeamCoord = beamCoord;
                CreatePiePathAndGeometries(beamCoord.directionAngle, beamCoord.widthAngle, m_Color, m_Opacity);
            }

            /// <summary>
            /// 產生扇形的路徑及幾何物件，將它們連同屬性一起設定給 piePath 物件
            /// </summary>
            /// <param name="directionAngle"></param>
            /// <param name="widthAngle"></param>
            /// <param name="color"></param>
            /// <param name="opacity"></param>
            private void CreatePiePathAndGeometries(double directionAngle, double widthAngle, string color, double opacity)
            {
                if (m_Panel != null)
                {
                    // Uses the panel's explicit Width and Height; if these are left unset (NaN),
                    // the geometry points become NaN.
                    var cw = m_Panel.Width;
                    var ch = m_Panel.Height;
                    var ct = m_Panel.Margin.Top;

                    // The radius is half the panel height. The tip sits at the horizontal middle,
                    // with the top margin as its Y value.
                    var arcRadius = ch / 2;
                    var CenterPoint = new Point(cw / 2, ct);

                    // 扇形路徑起點
                    var startPoint = new Point(CenterPoint.X, CenterPoint.Y);

                    // 設定弧的方向
                    var degree1 = directionAngle + 180 - (widthAngle / 2);
                    // Angles run clockwise from straight up: sin gives X, and Y subtracts cos
                    // because screen Y grows downward. The +180 makes direction 0 point down. For
                    // direction 90 and width 60, degree1 is 240 and degree2 is 300, so the wedge
                    // opens to the left.
                    var pointX1 = startPoint.X + Math.Sin(DegreeToRadian(degree1)) * arcRadius;
                    var pointY1 = startPoint.Y - Math.Cos(DegreeToRadian(degree1)) * arcRadius;
                    var p1 = new Point(pointX1, pointY1);
                    var line1 = new LineSegment(p1, true);

                    // 設定弧的終點
                    var degree2 = directionAngle + 180 + (widthAngle / 2);
                    var pointX2 = startPoint.X + Math.Sin(DegreeToRadian(degree2)) * arcRadius;
                    var pointY2 = startPoint.Y - Math.Cos(DegreeToRadian(degree2)) * arcRadius;

                    // 扇形路徑終點
                    var endPoint = new Point(CenterPoint.X, CenterPoint.Y);
                    var arcPoint = new Point(pointX2, pointY2);
                    var arcSize = new Size(arcRadius, arcRadius);
                    // The arc size has equal radii, so this value, used as the ellipse's rotation,
                    // does not change the circular arc's shape.
                    double rotationAngle = widthAngle;
                    // A width over 180 makes ArcSegment take the longer of the two possible arcs
                    // between the edge points.
                    bool isLargeArc = (rotationAngle > 180); // isLargerArc 對所要繪製的圓弧範圍角度而言，該角度若大於 180 度時，則 isLargerArc 便為 true；若角度小於等於 180 度時，則 isLargerArc 為 false
                    // Clockwise matches degree1 → degree2 growing clockwise on screen, so the arc
                    // bulges outward from the tip.
                    SweepDirection sweepDirection = SweepDirection.Clockwise; // 繪製方向為順時針方向

                    // The arc ends at the second edge point, and the following line segment
                    // returns to the tip, closing the wedge for filling.
                    var lineTo1 = new ArcSegment(arcPoint, arcSize, rotationAngle, isLargeArc, sweepDirection, false);
                    var lineTo2 = new LineSegment(endPoint, true);
                    var pieSegmentCollection = new PathSegmentCollection() { line1, lineTo1, lineTo2 };
                    var pieFigure = new PathFigure(startPoint, pieSegmentCollection, false);

                    // 建立扇形路徑的幾何物件
                    Geometry pieGeometry = new PathGeometry();
                    (pieGeometry as PathGeometry).Figures.Add(pieFigure);

                    var filledBrush = new SolidColorBrush();
                    // An unparsable color string throws here, at draw time, not in the
                    // constructor.
                    filledBrush.Color = (Color)ColorConverter.ConvertFromString(color);

                    var piePath = new Path();
                    piePath.Fill = filledBrush;
                    piePath.Opacity = opacity;
                    piePath.Data = pieGeometry;

                    // Clears the panel before adding, so only one wedge is ever shown.
                    m_Panel.Children.Clear();
                    m_Panel.Children.Add(piePath);

                    m_IsClear = false;
                }
            }


            private double DegreeToRadian(double angle)
            {
                return Math.PI * angle / 180.0;
            }
        }

        /// <summary>
        /// 將 object 轉成 byte array
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] StructureToByteArray(Object obj)
        {
            // Gets the unmanaged size of the boxed struct's type, which is 8 bytes for BeamCoord.
            int length = Marshal.SizeOf(obj);

            byte[] array = new byte[length];

            // 分配非受控記憶體
            IntPtr pointer = Marshal.AllocHGlobal(length);
            // 將其製作成結構體
            Marshal.StructureToPtr(obj, pointer, true);

            // 複製資料
            Marshal.Copy(pointer, array, 0, length);
            Marshal.FreeHGlobal(pointer);

            return array;
        }

        /// <summary>
        /// 將 byte array 轉成 struct 型別
        /// </summary>
        /// <param name="bytearray"></param>
        /// <param name="obj"></param>
        public static void ByteArrayToStructure(byte[] bytearray, ref Object obj)
        {
            // The length comes from the type of obj, not from bytearray, so bytearray must hold at
            // least that many bytes.
            int length = Marshal.SizeOf(obj);  // 計算資料長度

            // Builds a new boxed instance from the copied bytes and replaces obj with it through
            // the ref parameter.
            IntPtr i = Marshal.AllocHGlobal(length);

            // 複製資料 bytearray -> i
            Marshal.Copy(bytearray, 0, i, length);

            // 資料型態轉換 i -> structure
            obj = Marshal.PtrToStructure(i, obj.GetType());

            // 釋放記憶體
            Marshal.FreeHGlobal(i);
        }

        /// <summary>
        /// 將互動波束識別範圍(float array)的格式轉換成 BeamCoord 的格式來便於使用
        /// </summary>
        /// <param name="floatArray"></param>
        /// <returns></returns>
        public static BeamCoord GetNewBeamCoord(float[] floatArray)
        {
            BeamCoord beamCoord = new BeamCoord();

            byte[] byteArray = FloatArrayToByte(floatArray);
            // Boxes the struct because ByteArrayToStructure takes a ref Object.
            Object objData = beamCoord;
            ByteArrayToStructure(byteArray, ref objData);
            if (objData != null)
            {
                // result is a BeamCoord
                beamCoord = (BeamCoord)objData;
            }

            return beamCoord;
        }

        /// <summary>
        /// 波束識別範圍的測試資料(浮點數陣列)
        /// </summary>
        /// <returns></returns>
        public static float[] TestData()
        {
            // Direction 90, width 60: the wedge is centred on 270 degrees and spans 240 to 300.
            return new float[] { 90f, 60f };
        }
    }
}
