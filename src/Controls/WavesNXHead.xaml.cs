/*
 * Exposes a 3D head model as properties over named parts of its XAML scene: axis rotations, a
 * directional and an ambient light, and the head and background materials. Getters and setters
 * read and write those scene objects directly with no state of their own, apart from Resolution,
 * which stores the first scale other than 1 and applies it to nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for WavesNXHead.xaml
    /// </summary>
    public partial class WavesNXHead : UserControl, IWavesControl
    {
        private double m_Resolution = 1f;

        public WavesNXHead()
        {
            InitializeComponent();
        }

        public double Resolution
        {
            set
            {
                // Only the first value other than 1 is kept; it is stored but not applied to any
                // element here.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                }
            }
            get { return m_Resolution; }
        }

        public double XAngle
        {
            get { return this.XAxis.Angle; }
            set { this.XAxis.Angle = value; }
        }

        public double YAngle
        {
            get { return this.YAxis.Angle; }
            set { this.YAxis.Angle = value; }
        }

        public double ZAngle
        {
            get { return this.ZAxis.Angle; }
            set { this.ZAxis.Angle = value; }
        }

        public Vector3D LightDirection
        {
            get { return this.DirectionalLight.Direction; }
            set { this.DirectionalLight.Direction = value; }
        }

        public Brush LightColor
        {
            // Returns a new brush on each read, so changing that brush does not affect the light.
            get { return new SolidColorBrush(this.AmbientLight.Color); }
            // The setter accepts only a SolidColorBrush; its Color struct is copied into the
            // ambient light.
            set { this.AmbientLight.Color = (value as SolidColorBrush).Color; }
        }

        public Brush HeadColor
        {
            get { return this.DefaultMaterialPoints.Brush; }
            set { this.DefaultMaterialPoints.Brush = value; }
        }
        public Brush HeadBGColor
        {
            get { return this.DefaultMaterialBG.Brush; }
            set { this.DefaultMaterialBG.Brush = value; }
        }

        public Brush HeadBGSolidColor
        {
            get { return new SolidColorBrush(this.DefaultMaterialBGSolid.Color); }
            // As with LightColor, only a solid brush's color is used, and the getter returns a new
            // brush each time.
            set { this.DefaultMaterialBGSolid.Color = (value as SolidColorBrush).Color; }
        }

        public double HeadBGSolidOpacity
        {
            get { return this.DefaultMaterialBGSolid.Opacity; }
            set { this.DefaultMaterialBGSolid.Opacity = value; }
        }

        /// <summary>
        /// Takes raw quaternion components, not an axis and angle, and replaces the whole rotation.
        /// </summary>
        public void QuaternionRotat(double x, double y, double z, double w)
        {
            QuaternionRotation.Quaternion = new Quaternion(x, y, z, w);
        }


        #region Event Handler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion Event Handler
    }
}
