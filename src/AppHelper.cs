using AlriNo.Controls;
using AlriNo.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlriNo
{
    /// <summary>
    /// APIConnector
    /// Application data conversion helper.
    /// </summary>
    public class AppHelper : APIConnector
    {
        #region Consts
        /// <summary>
        /// RegistryFullKey value of registers to save in HKEY_LOCAL_MACHINE
        /// </summary>
        public const string RegistryFullKey = @"Software\Example Vendor\AlriNo";
        #endregion 

        #region Fields (Const)
        /// <summary>
        /// MaxxAudio Config instance.
        /// </summary>
        public static MAConfig MAConfig { get { return m_MAConfig; }}

        /// <summary>
        /// Gets Resolution of the application according to windows screen DPI setting.
        /// </summary>
        public static double Resolution
        {
            get
            {
                // A zero cache means "not computed yet". GetResolutionByDpi always stores a
                // positive value, so the DPI and screen checks run only once per process.
                if (m_Resolution == 0)
                {
                    m_Resolution = AppHelper.GetResolutionByDpi();
                }

                return m_Resolution;
            }
        }
        /// <summary>
        /// Gets the animation ratio value.
        /// </summary>
        public static double AnimationRatio
        {
            get { return 0.9; }
        }
        #endregion


        #region Methods (Static)
        /// <summary>
        /// Gets the resolution by DPI according to APP_RESOLUTION registry value.
        /// The base app width is 1214px and height is 892px. ~ 55%
        /// The base DPI is 96.
        /// </summary>
        public static double GetResolutionByDpi()
        {
            #region Local Variables
            //App dimensions.
            double appWidth = 1214.0;
            double appHeight = 892.0;

            // This ratio turns the DPI scale into the window scale used for the 1214x892 base
            // layout. For example, 168 / 96 = 1.75, and 1.75 * 0.552 = 0.966.
            double adaptRatio = 0.552; // DPI:168 * 0.552 = 0.92736
            double resolution = adaptRatio;
            #endregion

            try
            {
                #region Checking screen size compatibility
                //Base DPI (100%)
                int baseDpi = 96;

                //Maximum DPI scaleing is 175%
                int maxDpi = 174;

                //Holds current screen DPI scaleing.
                int screenDpi = 0;

                //Get screen DPI (or set from registry)
                var resDpi = RegProperties.AppResolutionDpi;
                // A positive registry value overrides the system DPI and is used as is, without
                // the 96..174 clamp that the detected DPI gets.
                if (resDpi > 0)
                {
                    screenDpi = resDpi;
                }
                else
                {
                    //Get current Dpi setting.
                    screenDpi = (int)typeof(SystemParameters).GetProperty(
                        "Dpi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null);
                    
                    //Adjust setting out of range.
                    if (screenDpi < baseDpi)
                    {
                        screenDpi = baseDpi;
                    }
                    else if (screenDpi > maxDpi)
                    {
                        screenDpi = maxDpi;
                    }
                }

                //Calculate resolution according DPI.
                resolution = (double)screenDpi / (double)baseDpi;
                // Dividing by 1/adaptRatio is the same as multiplying by adaptRatio. At 96 DPI the
                // result is 1.0 * 0.552 = 0.552; at the 174 cap it is 1.8125 * 0.552 ≈ 1.0005.
                resolution /= 1.0 / adaptRatio;

                if (appHeight > 0 && appWidth > 0)
                {
                    #region Check if the app resolution fits the screen size.
                    var screenWidth = SystemParameters.PrimaryScreenWidth;
                    // 50 pixels are kept free vertically, in both orientations, so the scaled
                    // window still fits when part of the screen height is taken.
                    var screenHeight = SystemParameters.PrimaryScreenHeight - 50;

                    // In the rotated check the screen's height acts as the available width and its
                    // width as the available height, so the window must also fit after a 90 degree
                    // turn.
                    var screenRotate90Width = SystemParameters.PrimaryScreenHeight;
                    var screenRotate90Height = SystemParameters.PrimaryScreenWidth - 50;

                    //check if the app size is compatible with the screen.
                    var isLargeResolution = resolution * appWidth > screenWidth
                    || resolution * appHeight > screenHeight;
                    // The sensor type comes from the Windows Runtime and may not load on some
                    // systems. A failure is only logged, and the unrotated result is kept.
                    try
                    {
                        //Check if the app size is compatible with the screen in orientation 90'
                        if (!isLargeResolution && IsOrientationSensorExists())
                        {
                            isLargeResolution = resolution * appWidth > screenRotate90Width
                            || resolution * appHeight > screenRotate90Height;
                        }
                    }
                    catch (TypeLoadException ex)
                    {
                        LogAppend("System.TypeLoadException for SimpleOrientationSensor: " + ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        LogAppend("Unknown Exception: " + ex.ToString());
                    }

                    // Each limit below can only lower the resolution. The smallest fitting scale
                    // wins, so the window fits every checked orientation.
                    if (isLargeResolution)
                    {
                        double newResolution = 0;

                        #region Scale if the mainWin Width is large then the screenWidth.
                        //Rescale if the mainWin Width is large then the screenWidth.
                        newResolution = screenWidth / appWidth;

                        if (newResolution < resolution)
                        {
                            LogAppend("mainWinWidth > screenWidth resolution changed to " + newResolution.ToString() + " from " + resolution.ToString());
                            resolution = newResolution;
                        }
                        #endregion

                        #region Scale if the mainWin Height is large then the screenHeight.
                        //Rescale if the mainWin Height is large then the screenHeight.
                        newResolution = screenHeight / appHeight;

                        if (newResolution < resolution)
                        {
                            LogAppend("mainWinHeight > screenHeight resolution changed to " + newResolution.ToString() + " from " + resolution.ToString());
                            resolution = newResolution;
                        }
                        #endregion

                        #region Check the orientation 90' scaling.
                        try
                        {
                            if (IsOrientationSensorExists())
                            {

                                #region Scale if the mainWin Width is large then the screenRotate90Width.
                                //Rescale if the mainWin Width is large then the screenWidth.
                                newResolution = screenRotate90Width / appWidth;

                                if (newResolution < resolution)
                                {
                                    LogAppend("mainWinWidth > screenRotate90Width resolution changed to " + newResolution.ToString() + " from " + resolution.ToString());
                                    resolution = newResolution;
                                }
                                #endregion

                                #region Scale if the mainWin Height is large then the screenRotate90Height.
                                //Rescale if the mainWin Height is large then the screenHeight.
                                newResolution = screenRotate90Height / appHeight;

                                if (newResolution < resolution)
                                {
                                    LogAppend("mainWinHeight > screenRotate90Height resolution changed to " + newResolution.ToString() + " from " + resolution.ToString());
                                    resolution = newResolution;
                                }
                                #endregion
                            }
                        }
                        catch (TypeLoadException ex)
                        {
                            LogAppend("System.TypeLoadException for SimpleOrientationSensor: " + ex.ToString());
                        }
                        catch (Exception ex)
                        {
                            LogAppend("Unknown Exception: " + ex.ToString());
                        }
                        #endregion
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                // On any failure the value reached so far is still cached and returned. In the
                // worst case this is the adaptRatio default of 0.552.
                ErrorHandler(ex);
            }

            //Set static property.
            m_Resolution = resolution;

            return resolution;
        }
        /// <summary>
        /// Checks if the orientation sensor installed and get its instance.
        /// </summary>
        /// <returns>Returns true if Orientation Sensor exists.</returns>
        private static bool IsOrientationSensorExists()
        {
            bool isExists = false;

            //Check for exist orientation sensor.
            if (Windows.Devices.Sensors.SimpleOrientationSensor.GetDefault() != null)
            {
                isExists = true;
            }
            else
            {
                AppHelper.LogAppend("Orientation sensor does not exist");
            }

            return isExists;
        }

        /// <summary>
        /// Gets the Brush color by color string
        /// </summary>
        /// <param name="hexaColor">the color string like "#FFFFB900"</param>
        /// <returns>the Brush element to use</returns>
        public static SolidColorBrush GetColorFromHexa(string hexaColor)
        {
            // Transparent is the fallback, so a caller always gets a brush for short or long
            // strings.
            SolidColorBrush SolidColorBrushHexa = Brushes.Transparent;
            //Only for #AARRGGBB format!
            if (hexaColor.Length == 9)
            {
                SolidColorBrushHexa = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString(hexaColor));
            }

            return SolidColorBrushHexa;
        }

        /// <summary>
        /// Sets a determined resolution to a Window or User Control.
        /// </summary>
        /// <param name="reference">Window or User Control</param>
        /// <param name="resolution">Resolution to be set</param>
        /// <param name="applyToReference">Apply to reference resolution</param>
        public static void SetResolution(FrameworkElement reference, double resolution, bool applyToReference = true)
        {
            // Pass false when the element's own size was already scaled, as the Border case does,
            // so that only its children are scaled.
            if (applyToReference)
            {
                // Sizes are multiplied in place, so calling this twice on the same element applies
                // the scale twice.
                reference.Width *= resolution;
                reference.Height *= resolution;
                reference.Margin = new Thickness(
                    reference.Margin.Left * resolution,
                    reference.Margin.Top * resolution,
                    reference.Margin.Right * resolution,
                    reference.Margin.Bottom * resolution);
            }

            // Only logical children are visited. Controls built by templates are not reached.
            var components = LogicalTreeHelper.GetChildren(reference);
            foreach (var component in components)
            {
                try
                {
                    if (component is FrameworkElement)
                    {
                        var componentAsElement = component as FrameworkElement;
                        // Auto (NaN) and zero sizes are left alone, since multiplying them would
                        // have no meaning.
                        if (componentAsElement.Width > 0) componentAsElement.Width *= resolution;
                        if (componentAsElement.Height > 0) componentAsElement.Height *= resolution;
                        componentAsElement.Margin = new Thickness(
                            componentAsElement.Margin.Left * resolution,
                            componentAsElement.Margin.Top * resolution,
                            componentAsElement.Margin.Right * resolution,
                            componentAsElement.Margin.Bottom * resolution);

                        // Exact type matching is used, so subclasses of these controls get only
                        // size and margin scaling, not font or padding scaling.
                        if (new Type[] { typeof(Label), typeof(TextBox), typeof(ComboBox), typeof(Button) }.Contains(component.GetType()))
                        {
                            Control componentAsControl = component as Control;

                            if (componentAsControl != null)
                            {
                                SetControlResolution(componentAsControl, resolution);
                            }

                            // Scaled buttons are removed from keyboard tab order.
                            if (component is Button)
                            {
                                (component as Button).IsTabStop = false;
                            }
                        }
                        else if (component.GetType() == typeof(TextBlock))
                        {
                            TextBlock componentAsTextBlock = component as TextBlock;

                            if (componentAsTextBlock != null)
                            {
                                SetTextBlockResolution(componentAsTextBlock, resolution);
                            }
                        }
                        else if (component.GetType() == typeof(WrapPanel))
                        {
                            // WrapPanel is the only panel this method recurses into. Other panels'
                            // children are not scaled here.
                            // Its own size and margin were already scaled above, so only its
                            // children are processed.
                            SetResolution(component as WrapPanel, resolution, false);
                        }
                        else if (IsWavesControl(component.GetType()))
                        {
                            (component as IWavesControl).Resolution = resolution;
                        }
                        else if (component.GetType() == typeof(Border))
                        {
                            var borderObj = (component as Border);
                            borderObj.BorderThickness = new Thickness(
                                borderObj.BorderThickness.Left * resolution,
                                borderObj.BorderThickness.Top * resolution,
                                borderObj.BorderThickness.Right * resolution,
                                borderObj.BorderThickness.Bottom * resolution);

                            // The border's own size and margin were already scaled above, so only
                            // its content is processed here.
                            AppHelper.SetResolution(borderObj, resolution, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler(ex);
                }
            }
        }
        
        /// <summary>
        /// Sets the control properties resolution.
        /// </summary>
        /// <param name="cntrl">the control</param>
        /// <param name="resolution">the resolution</param>
        public static void SetControlResolution(System.Windows.Controls.Control cntrl, double resolution)
        {
            cntrl.Padding = new Thickness(
                                cntrl.Padding.Left * resolution,
                                cntrl.Padding.Top * resolution,
                                cntrl.Padding.Right * resolution,
                                cntrl.Padding.Bottom * resolution);

            cntrl.FontSize *= resolution;
        }
        /// <summary>
        /// Sets the control TextBlock properties resolution.
        /// </summary>
        /// <param name="textBlock">the text block</param>
        /// <param name="resolution">the resolution</param>
        public static void SetTextBlockResolution(System.Windows.Controls.TextBlock textBlock, double resolution)
        {
            textBlock.Padding = new Thickness(
                                textBlock.Padding.Left * resolution,
                                textBlock.Padding.Top * resolution,
                                textBlock.Padding.Right * resolution,
                                textBlock.Padding.Bottom * resolution);

            textBlock.FontSize *= resolution;
            // A LineHeight of NaN (auto) stays NaN after multiplication.
            textBlock.LineHeight *= resolution;
        }

        /// <summary>
        /// Sets the grid columns resolution.
        /// </summary>
        /// <param name="item">the parent item</param>
        /// <param name="resolution">the resolution of the application</param>
        public static void SetGridColumnsResolution(DependencyObject item, double resolution)
        {
            var components = LogicalTreeHelper.GetChildren(item);
            foreach (var component in components)
            {
                if (component.GetType() == typeof(Grid))
                {
                    Grid currentGrid = ((Grid)component);
                    foreach (var column in currentGrid.ColumnDefinitions)
                    {
                        // Values of 1 or less are skipped, so star-sized "*" columns keep their
                        // ratio. Auto columns are skipped too.
                        // Star columns of any weight, such as "2*", are skipped as well: only pixel
                        // widths are scaled.
                        if (column.Width.IsAbsolute && column.Width.Value > 1)
                        {
                            // The new GridLength has no unit type given, so the column becomes a
                            // fixed pixel width.
                            column.Width = new GridLength(column.Width.Value * resolution);
                        }
                    }

                    // The walk only goes down through Grid children. Grids inside other containers
                    // are not reached.
                    SetGridColumnsResolution(currentGrid, resolution);
                }
            }
        }

        /// <summary>
        /// Shows an input dialog with the given question.
        /// </summary>
        /// <param name="question">Question.</param>
        /// <param name="defaultAnswer">default Answer value.</param>
        /// <returns>Gets answer of the question.</returns>
        public static string ShowInput(string question, string defaultAnswer = "")
        {
            InputDialog dialog = new InputDialog(question, defaultAnswer);

            dialog.Resolution = AppHelper.Resolution;
            //Show MessageBox at mainWind.
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.Owner != null)
            {
                dialog.FlowDirection = dialog.Owner.FlowDirection;
            }

            if (dialog.ShowDialog() == true)
            {
                return dialog.Answer;
            }
            // Null means the dialog was cancelled. An empty string means it was confirmed with no
            // text.
            return null;
        }

        /// <summary>
        /// Shows an Information Dialog.
        /// </summary>
        /// <param name="strInfo">Information text.</param>
        /// <returns>DialogResult</returns>
        public static bool? ShowInfo(string strInfo)
        {
            //Show MessageBox at mainWind.
            InfoDialog dialog = new InfoDialog(strInfo);
            dialog.Resolution = AppHelper.Resolution;
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.Owner != null)
            {
                dialog.FlowDirection = dialog.Owner.FlowDirection;
            }

            return dialog.ShowDialog();
        }
        /// <summary>
        /// Shows Question Dialog
        /// </summary>
        /// <param name="question">question text</param>
        /// <returns>DialogResult</returns>
        public static bool? ShowQuestion(string question)
        {
            QuestionDialog dialog = new QuestionDialog(question);
            dialog.Resolution = AppHelper.Resolution;

            //Show MessageBox at mainWind.
            dialog.Owner = Application.Current.MainWindow;
            if (dialog.Owner != null)
            {
                dialog.FlowDirection = dialog.Owner.FlowDirection;
            }

            return dialog.ShowDialog();
        }

        /// <summary>
        /// check if the type inherits from IWavesControl interface.
        /// </summary>
        /// <param name="type">the type to check.</param>
        /// <returns>true if the type is a IWavesControl</returns>
        public static bool IsWavesControl(Type type)
        {
            return (IsInterface(type, typeof(IWavesControl)));
        }

        /// <summary>
        /// Gets resources.
        /// </summary>
        /// <param name="key">resource key</param>
        /// <returns></returns>
        public static string GetResource(string key)
        {
            // FindResource throws when the key is missing, so the empty-string return is reached
            // only for a resource whose value is null.
            var resource = Application.Current.FindResource(key);
            if (resource != null)
            {
                // Literal backslash-n sequences stored in resource text become real line breaks.
                return resource.ToString().Replace(@"\n", "\n");
            }
            return "";
        }

        /// <summary>
        /// Gets the file length – bytes count.
        /// </summary>
        /// <param name="fileLength"></param>
        /// <returns></returns>
        public static string GetFileSize(long fileLength)
        {
            string[] sizes = { "B", "KB", "MB", "GB" };
            double len = fileLength;
            int order = 0;
            // GB is the largest unit. For example, 1536 gives "1.5 KB", and 5 TB shows as "5120
            // GB".
            while (len >= 1024 && order + 1 < sizes.Length)
            {
                order++;
                len = len / 1024;
            }
            return String.Format("{0:0.##} {1}", len, sizes[order]);
        }

        /// <summary>
        /// Gets the available time.
        /// </summary>
        /// <param name="totalSecond">total seconds</param>
        /// <returns></returns>
        public static string GetAvailableTime(long totalSecond)
        {
            // For example, 3725 seconds gives 3725 % 60 = 5 seconds and 62 minutes, shown as
            // "01:02:05". Hours are not wrapped at 24.
            long second = totalSecond % 60;
            long totalMinutes = totalSecond / 60;
            long minute = totalMinutes % 60;
            long hours = totalMinutes / 60;
            return String.Format("{0:D2}:{1:D2}:{2:D2}", hours, minute, second);
        }

        /// <summary>
        /// Gets the MaxxAudioDeviceType from given AudioInputType.
        /// </summary>
        /// <param name="audioInput">AudioInputType.</param>
        /// <returns></returns>
        public static MaxxAudioDeviceType GetMaxxAudioDeviceType(AudioInputType audioInput)
        {
            MaxxAudioDeviceType deviceType = MaxxAudioDeviceType.AudioDevice_Speakers;

            // The custom-device setting overrides every input type.
            if (ValueToBool(GetValue(APIValueType.CustomDevice)) == true)
            {
                deviceType = MaxxAudioDeviceType.AudioDevice_CustomDevice;
            }
            else
            {
                switch (audioInput)
                {
                    case AudioInputType.HeadphonesSmall:
                    case AudioInputType.HeadphonesMedium:
                    case AudioInputType.HeadphonesLarge:
                        deviceType = MaxxAudioDeviceType.AudioDevice_Headphones;
                        break;

                    case AudioInputType.ExternalSpkrsSmall:
                    case AudioInputType.ExternalSpkrsMedium:
                    case AudioInputType.ExternalSpkrsLarge:
                        deviceType = MaxxAudioDeviceType.AudioDevice_ExternalSpkrs;
                        break;

                    case AudioInputType.HeadsetSmall:
                    case AudioInputType.HeadsetMedium:
                    case AudioInputType.HeadsetLarge:
                        deviceType = MaxxAudioDeviceType.AudioDevice_Headset;
                        break;

                    case AudioInputType.SurroundFrontSmall:
                    case AudioInputType.SurroundFrontMedium:
                    case AudioInputType.SurroundFrontLarge:
                        deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                        break;

                    default:
                        // Vendor outputs take the input values of their output-mode indices.
                        if (audioInput >= (AudioInputType)APIConnector.TorritixDeviceName.TORRITIX_DEVICE_START_INDEX && audioInput <= (AudioInputType)APIConnector.TorritixDeviceName.TORRITIX_DEVICE_END_INDEX)
                        {
                            deviceType = MaxxAudioDeviceType.AudioDevice_TorritixSpkrs;
                        }
                        else deviceType = MaxxAudioDeviceType.AudioDevice_Speakers;
                        break;
                }
            }
            return deviceType;
        }

        /// <summary>
        /// switch the input type between headphones/headset if the current value type is from type Headphones or Headset
        /// </summary>
        /// <param name="deviceType">the device type to be target</param>
        /// <param name="inputType">the input type to change</param>
        /// <returns>the new value or the same</returns>
        public static AudioInputType SwitchHeadphonesHeadset(MaxxAudioDeviceType deviceType, AudioInputType inputType)
        {
            // Inputs that are not headphone or headset sizes, or any other device type, are
            // returned unchanged. Size is kept when switching.
            AudioInputType newType = inputType;
            switch (deviceType)
            {
                case MaxxAudioDeviceType.AudioDevice_Headphones:

                    switch (inputType)
                    {
                        case AudioInputType.HeadsetSmall:
                            newType = AudioInputType.HeadphonesSmall;
                            break;
                        case AudioInputType.HeadsetMedium:
                            newType = AudioInputType.HeadphonesMedium;
                            break;
                        case AudioInputType.HeadsetLarge:
                            newType = AudioInputType.HeadphonesLarge;
                            break;
                    }
                    break;
                case MaxxAudioDeviceType.AudioDevice_Headset:
                    switch (inputType)
                    {
                        case AudioInputType.HeadphonesSmall:
                            newType = AudioInputType.HeadsetSmall;
                            break;
                        case AudioInputType.HeadphonesMedium:
                            newType = AudioInputType.HeadsetMedium;
                            break;
                        case AudioInputType.HeadphonesLarge:
                            newType = AudioInputType.HeadsetLarge;
                            break;
                    }
                    break;
            }
            return newType;
        }

        /// <summary>
        /// Gets control name from control object.
        /// </summary>
        /// <param name="control">control object.</param>
        /// <returns>string name of the control.</returns>
        public static string GetControlName(object control)
        {
            string controlName = "";
            if (control.GetType() == typeof(ButtonControl))
            {
                controlName = (control as ButtonControl).Name;
            }
            else if (control.GetType() == typeof(System.Windows.Controls.Button))
            {
                controlName = (control as System.Windows.Controls.Button).Name;
            }
            else if (control.GetType() == typeof(System.Windows.Controls.Label))
            {
                controlName = (control as System.Windows.Controls.Label).Name;
            }
            else
            {
                // A control that is not a Control makes the cast null, and the Name access throws.
                // This is caught, and the empty name is returned.
                try
                {
                    controlName = (control as System.Windows.Controls.Control).Name;
                }
                catch (Exception) { }
            }
            return controlName;
        }

        /// <summary>
        /// Gets the resource dictionary whose source ends with the requested file name.
        /// </summary>
        /// <param name="requestedCulture">dictionary file name to look for.</param>
        /// <param name="dictionaryList">dictionaries to search, the application merged dictionaries if null.</param>
        /// <returns>the found or loaded dictionary, null otherwise.</returns>
        public static ResourceDictionary GetResourceDictionary(string requestedCulture, List<ResourceDictionary> dictionaryList = null)
        {
            if (dictionaryList == null)
            {
                dictionaryList = Application.Current.Resources.MergedDictionaries.ToList();
            }
            // A dictionary with no Source would throw here. Matching uses a suffix, so
            // "Dictionary.xaml" also matches any name ending with that text.
            ResourceDictionary resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.EndsWith(requestedCulture));
            if (resourceDictionary == null)
            {
                var resourceDictionaryUri = new Uri(@"/AlriNo;component/Resources/" + requestedCulture, UriKind.RelativeOrAbsolute);

                try
                {
                    // A missing resource file throws. The exception is swallowed, and the null
                    // result tells the caller that nothing was found.
                    resourceDictionary = Application.LoadComponent(resourceDictionaryUri) as ResourceDictionary;
                }
                catch (Exception)
                {
                }

                if (resourceDictionary != null)
                {
                    // The Source is set so that later suffix lookups can find this dictionary once
                    // it is merged.
                    resourceDictionary.Source = resourceDictionaryUri;
                }
            }
            return resourceDictionary;
        }

        /// <summary>
        /// Loads resource dictionary.
        /// </summary>
        /// <param name="culture">culture to load.</param>
        /// <param name="selectDefault">if true will load default dictionary ifculture dictionary not found.</param>
        /// <returns>true if culture dictionary found, false otherwise.</returns>
        public static bool LoadResourceDictionary(string culture, bool selectDefault = false)
        {
            bool foundRequested = false;
            if (string.IsNullOrEmpty(culture))
            {
                return false;
            }
            string filename = "Dictionary";

            //Get resourse dictionary list
            List<ResourceDictionary> dictionaryList = Application.Current.Resources.MergedDictionaries.ToList();

            // The file name pattern is "Dictionary.<culture>.xaml", for example
            // "Dictionary.he.xaml".
            ResourceDictionary resourceDictionary = GetResourceDictionary(string.Format(filename + @".{0}.xaml", culture), dictionaryList);
            if (resourceDictionary != null)
            {
                foundRequested = true;
            }
            else if (selectDefault)
            {
                resourceDictionary = GetResourceDictionary(filename + ".xaml", dictionaryList);
            }

            if (resourceDictionary != null)
            {
                // Remove before Add moves the dictionary to the end of the merged list. The last
                // merged dictionary wins key lookups, so its strings take priority.
                if (Application.Current.Resources.MergedDictionaries.Contains(resourceDictionary))
                {
                    Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
                }

                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }

            // This returns false when only the default dictionary was loaded, even though
            // something was merged.
            return foundRequested;
        }

        /// <summary>
        /// Reads the language of the culture and sets the language flow direction accordingly.
        /// </summary>
        /// <param name="cultureInfo">culture to set.</param>
        /// <returns>the FlowDirection for the culture param.</returns>
        public static FlowDirection CultureFlowDirection(System.Globalization.CultureInfo cultureInfo)
        {
            FlowDirection flow = FlowDirection.LeftToRight; //default is left to right

            // Only Hebrew and Arabic switch to right to left. A null culture stays left to right.
            if (cultureInfo != null && (new string[] { "he", "ar" }).Contains(cultureInfo.TwoLetterISOLanguageName.ToLower()))
            {
                flow = FlowDirection.RightToLeft;
            }

            return flow;
        }

        /// <summary>
        /// This method opens a message box with the exception text and 
        /// logs it into text file.
        /// </summary>
        /// <param name="ex">Exception of the operation</param>
        /// <param name="messageBox">Will show MessageBox with the error if true.</param>
        public static void ErrorHandler(Exception ex, bool messageBox = true)
        {
            var code = ex.HResult;

            //Shows error message only once.
            if (!m_ExceptionCounter.ContainsKey(code))
            {
                m_ExceptionCounter.Add(code, ex);

                if (messageBox)
                {
                    // The title comes from the main window, falling back to the fixed name, and is
                    // used for the dialog caption.
                    string appTitle = GetAppTitle();
                    MessageBox.Show(ex.Message, appTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            // Every exception is logged, also a later one of an HResult already shown.
            LogAppend(ex);
        }
        /// <summary>
        /// Gets the value indecated the app is for a specific customer or not.
        /// </summary>
        public static bool IsJJPApp { get { return ValueToBool(GetValue(APIValueType.AppIsJJP)); } }

        /// <summary>
        /// Gets is Capture Device Available according CaptureDeviceStateType object.
        /// </summary>
        /// <param name="state">CaptureDeviceStateType object</param>
        /// <returns>true if capture device is available, false otherwise.</returns>
        public static bool IsCaptureDeviceAvailable(object state, bool bDefaultOnly = true)
        {
            return IsCaptureDeviceAvailable((CaptureDeviceStateType)ObjectToInt(state), bDefaultOnly);
        }

        /// <summary>
        /// Checks if state value is no camera.
        /// </summary>
        /// <param name="value">value to check</param>
        /// <returns>true if no camera, false otherwise.</returns>
        public static bool IsNoCamera(object value)
        {
            var previewStatusType = (PreviewStatusType)ObjectToInt(value);

            if (previewStatusType == PreviewStatusType.PreviewStatusTypeNone)
            {
                previewStatusType = (PreviewStatusType)(int)GetValue(APIValueType.PreviewStatus);
            }

            return PreviewStatusType.NoCamera == previewStatusType;
        }

        /// <summary>
        /// Gets is Capture Device Available according CaptureDeviceStateType value.
        /// </summary>
        /// <param name="state">CaptureDeviceStateType value.</param>
        /// <returns>true if capture device is available, false otherwise.</returns>
        public static bool IsCaptureDeviceAvailable(double state)
        {
            return IsCaptureDeviceAvailable((CaptureDeviceStateType)(int)state, true);
        }
        /// <summary>
        /// Gets is Capture Device Available according CaptureDeviceStateType value.
        /// </summary>
        /// <param name="state">CaptureDeviceStateType value. AVAILABLE when 0 or bDefaultOnly false and CaptureDeviceStateType.eDefaultDeviceNotSupported</param>
        /// <param name="bDefaultOnly">if false and state = CaptureDeviceStateType.eDefaultDeviceNotSupported the device is available.</param>
        /// <returns></returns>
        public static bool IsCaptureDeviceAvailable(CaptureDeviceStateType state, bool bDefaultOnly = true)
        {
            bool bResult = false;

            if (state == CaptureDeviceStateType.eDefaultDeviceAvailable
                || (!bDefaultOnly && state == CaptureDeviceStateType.eDefaultDeviceNotSupported))
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Gets application DATA folder located in the roaming application data folder under the vendor and application title.
        /// </summary>
        /// <returns></returns>
        public static string GetAppDataFolder()
        {
            string appTitle = GetAppTitle();

            string appDataFolder = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Example Vendor",
                appTitle);

            //Create folder if not exists:
            if (!System.IO.Directory.Exists(appDataFolder))
            {
                System.IO.Directory.CreateDirectory(appDataFolder);
            }
            return appDataFolder;
        }

        /// <summary>
        /// Gets the application title.
        /// </summary>
        /// <returns></returns>
        public static string GetAppTitle()
        {
            string appTitle = "AlriNo";
            try
            {
                if (Application.Current.MainWindow != null)
                {
                    appTitle = Application.Current.MainWindow.Title;
                }
            }
            catch (Exception) { }
            return appTitle;
        }

        /// <summary>
        /// Records to the Application event log an event.
        /// </summary>
        /// <param name="ex">Exception of the event.</param>
        public static void EventLogAddEntry(Exception ex)
        {
            var code = ex.HResult;
            string sSource = "Application";
            string sMessage = ex.ToString();

            // The app title becomes the event source name. Creating a source needs administrative
            // rights, and the SourceExists check may also throw without them.
            string sLog = GetAppTitle();

            if (!System.Diagnostics.EventLog.SourceExists(sLog))
                System.Diagnostics.EventLog.CreateEventSource(sLog, sSource);

            // The HResult is passed as the event ID, which the event log limits to 0..65535.
            // Only its low 16 bits, the error code, are kept so that every HResult fits.
            code &= 0xFFFF;
            System.Diagnostics.EventLog.WriteEntry(sLog, sMessage, System.Diagnostics.EventLogEntryType.Warning, code);
        }

        /// <summary>
        /// Appends the exception to the daily log file in the application data folder.
        /// </summary>
        /// <param name="ex">exception object</param>
        public static void LogAppend(Exception ex)
        {
            LogAppend(ex.ToString());
        }

        /// <summary>
        /// Appends the message to the daily log file in the application data folder.
        /// </summary>
        /// <param name="logMessage">message to log</param>
        public static void LogAppend(string logMessage)
        {
            try
            {
                var eventLogFolder = GetAppDataFolder();
                var splitter = "\\";
                // There is one file per day. The slashes are removed from the culture's short
                // date, so the file name follows the user's date format.
                using (var w = System.IO.File.AppendText(eventLogFolder + splitter + DateTime.Now.ToShortDateString().Replace("/", "") + ".txt"))
                {
                    w.WriteLine("{0} {1}:", DateTime.Now.ToLongTimeString(), DateTime.Now.ToShortDateString());
                    w.WriteLine("\r\n{0}\r\n", logMessage);
                    w.WriteLine("-------------------------------");
                }
            }
            catch (Exception) { }
        }
        #endregion


        /// <summary>
        /// Exception count logger.
        /// </summary>
        static Dictionary<int, Exception> m_ExceptionCounter = new Dictionary<int, Exception>();

        /// <summary>
        /// MaxxAudio Config instance holder.
        /// </summary>
        public static MAConfig m_MAConfig = new MAConfig();

        /// <summary>
        /// Cached application resolution.
        /// </summary>
        private static double m_Resolution = 0;
    }
}
