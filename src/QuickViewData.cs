/*
 * Holds the per-item state of a QuickView list box entry as WPF dependency properties, so item
 * templates can bind to them, plus a fixed level and index given at construction. Each CLR
 * property is a thin wrapper over GetValue and SetValue. The exception is ImageWidth, whose setter
 * also derives TextBoxMaxWidth from the file-type icon. Because the class derives from Animatable,
 * it is a Freezable and must supply CreateInstanceCore for copies. Changes to the Active property
 * are turned into the ActiveChanged event by the OnPropertyChanged override.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Windows
{
    //This underlying class for the QuickView ListBox items provides dependency properties for binding to control properties
    public class QuickViewData : Animatable
    {
        /// <summary>
        /// These are registered as attached properties but are only read and written on this object
        /// through the wrappers below. No metadata is given, so each property starts at its type's
        /// default: bools read false, doubles read 0, and image, string and object values read
        /// null.
        /// </summary>
        public static readonly DependencyProperty mHasChildProperty = DependencyProperty.RegisterAttached("HasChild", typeof(bool), typeof(QuickViewData));
        public static readonly DependencyProperty mImageProperty = DependencyProperty.RegisterAttached("Image", typeof(BitmapSource), typeof(QuickViewData));
        public static readonly DependencyProperty mImageToolTipProperty = DependencyProperty.RegisterAttached("ImageToolTip", typeof(string), typeof(QuickViewData));
        /// <summary>
        /// Backing property for Active. OnPropertyChanged finds it by its registered name "Active",
        /// so renaming that registration string would stop ActiveChanged from firing.
        /// </summary>
        public static readonly DependencyProperty mActive = DependencyProperty.RegisterAttached("Active", typeof(bool), typeof(QuickViewData));
        public static readonly DependencyProperty mLeftButtonImageProperty = DependencyProperty.RegisterAttached("LeftButtonImage", typeof(BitmapImage), typeof(QuickViewData));
        public static readonly DependencyProperty mRightButtonImageProperty = DependencyProperty.RegisterAttached("RightButtonImage", typeof(BitmapImage), typeof(QuickViewData));
        public static readonly DependencyProperty mFileTypeIconProperty = DependencyProperty.RegisterAttached("FileTypeIcon", typeof(BitmapImage), typeof(QuickViewData));
        public static readonly DependencyProperty mImageNameProperty = DependencyProperty.RegisterAttached("ImageName", typeof(string), typeof(QuickViewData));
        public static readonly DependencyProperty mIsImageNameEditableProperty = DependencyProperty.RegisterAttached("IsImageNameEditable", typeof(bool), typeof(QuickViewData));
        public static readonly DependencyProperty mCustomDataProperty = DependencyProperty.RegisterAttached("CustomData", typeof(object), typeof(QuickViewData));
        public static readonly DependencyProperty mLeftButtonToolTipProperty = DependencyProperty.RegisterAttached("LeftButtonToolTip", typeof(string), typeof(QuickViewData));
        public static readonly DependencyProperty mRightButtonToolTipProperty = DependencyProperty.RegisterAttached("RightButtonToolTip", typeof(string), typeof(QuickViewData));
        /// <summary>
        /// Only the ImageWidth wrapper recomputes TextBoxMaxWidth. A binding or a direct SetValue
        /// call on this property leaves TextBoxMaxWidth unchanged.
        /// </summary>
        public static readonly DependencyProperty mImageWidthProperty = DependencyProperty.RegisterAttached("ImageWidth", typeof(double), typeof(QuickViewData));
        public static readonly DependencyProperty mTextBoxMaxWidthProperty = DependencyProperty.RegisterAttached("TextBoxMaxWidth", typeof(double), typeof(QuickViewData));


        /// <summary>
        /// These are plain fields, not dependency properties. The public constructor sets them
        /// once, they are exposed read-only, and they stay -1 on instances made through the private
        /// constructor.
        /// </summary>
        private int mLevel = -1; //QV level this object belongs to
        private int mIndex = -1; //QV level index

        ///////////////////////////////////////////////////////////////
        public bool HasChild
        {
            get
            {
                // The cast is safe because an unset bool dependency property yields false, not
                // null.
                return (bool)GetValue(mHasChildProperty);
            }
            set
            {
                SetValue(mHasChildProperty, value);
            }
        }

        ///////////////////////////////////////////////////////////////
        public BitmapSource Image
        {
            get
            {
                return (BitmapSource)GetValue(mImageProperty);
            }
            set
            {
                SetValue(mImageProperty, value);
            }
        }
        ///////////////////////////////////////////////////////////////
        public string ImageToolTip
        {
            get
            {
                return (string)GetValue(mImageToolTipProperty);
            }
            set
            {
                SetValue(mImageToolTipProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public bool Active
        {
            get
            {
                return (bool)GetValue(mActive);
            }
            set
            {
                SetValue(mActive, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public BitmapImage LeftButtonImage
        {
            get
            {
                return (BitmapImage)GetValue(mLeftButtonImageProperty);
            }
            set
            {
                SetValue(mLeftButtonImageProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public BitmapImage RightButtonImage
        {
            get
            {
                return (BitmapImage)GetValue(mRightButtonImageProperty);
            }
            set
            {
                SetValue(mRightButtonImageProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public BitmapImage FileTypeIcon
        {
            get
            {
                return (BitmapImage)GetValue(mFileTypeIconProperty);
            }
            set
            {
                SetValue(mFileTypeIconProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public string ImageName
        {
            get
            {
                return (string)GetValue(mImageNameProperty);
            }
            set
            {
                SetValue(mImageNameProperty, value);
            }
        }

        ///////////////////////////////////////////////////////////////
        public bool IsImageNameEditable
        {
            get
            {
                return (bool)GetValue(mIsImageNameEditableProperty);
            }
            set
            {
                SetValue(mIsImageNameEditableProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public object CustomData
        {
            get
            {
                // There is no cast here, so the reader picks the type. The documents control, for
                // example, reads a Document from it with as.
                return GetValue(mCustomDataProperty);
            }
            set
            {
                SetValue(mCustomDataProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public string LeftButtonToolTip
        {
            get
            {
                return (string)GetValue(mLeftButtonToolTipProperty);
            }
            set
            {
                SetValue(mLeftButtonToolTipProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public string RightButtonToolTip
        {
            get
            {
                return (string)GetValue(mRightButtonToolTipProperty);
            }
            set
            {
                SetValue(mRightButtonToolTipProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public double ImageWidth
        {
            get
            {
                return (double)GetValue(mImageWidthProperty);
            }
            set
            {
                SetValue(mImageWidthProperty, value);
                // FileTypeIcon is read at this moment, so it must be set before ImageWidth.
                // Setting the icon afterwards does not update TextBoxMaxWidth.
                if (FileTypeIcon == null)
                {
                    // With no icon, the name box may use the full image width.
                    TextBoxMaxWidth = ImageWidth;
                }
                else
                {
                    // Reserves room for the icon beside the name box. For example, an ImageWidth
                    // of 200 with a 16-wide icon gives a TextBoxMaxWidth of 184. The difference is
                    // not clamped, so an icon wider than the image gives a negative value.
                    TextBoxMaxWidth = ImageWidth - FileTypeIcon.Width;
                }
            }
        }

        /////////////////////////////////////////////////////////////////
        public double TextBoxMaxWidth
        {
            get
            {
                return (double)GetValue(mTextBoxMaxWidthProperty);
            }
            set
            {
                SetValue(mTextBoxMaxWidthProperty, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        public int Level
        {
            get
            {
                // Returns -1 unless the public constructor supplied a level.
                return mLevel;
            }
        }

        /////////////////////////////////////////////////////////////////
        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        /////////////////////////////////////////////////////////////////
        private QuickViewData()
        {
        }

        /////////////////////////////////////////////////////////////////
        public QuickViewData(int level, int index)
        {
            // Level and index place this item within the QuickView levels. They cannot change
            // afterwards because neither has a setter.
            mLevel = level;
            mIndex = index;
        }

        /////////////////////////////////////////////////////////////////
        protected override Freezable CreateInstanceCore()
        {
            // Freezable calls this factory when making copies. The new instance comes from the
            // private constructor, and Freezable copying transfers dependency properties only, so
            // a copy keeps -1 for Level and Index.
            return new QuickViewData();
        }


        /////////////////////////////////////////////////////////////////
        public delegate void ActiveChangedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Backing delegate for ActiveChanged, combined and removed by the explicit accessors
        /// below.
        /// </summary>
        private ActiveChangedEventHandler mActiveChanged;

        public event ActiveChangedEventHandler ActiveChanged
        {
            // Synchronized makes the accessor lock on this instance, so concurrent add and remove
            // calls cannot lose a handler.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                mActiveChanged = (ActiveChangedEventHandler)Delegate.Combine(mActiveChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                mActiveChanged = (ActiveChangedEventHandler)Delegate.Remove(mActiveChanged, value);
            }
        }

        /////////////////////////////////////////////////////////////////
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first so the inherited Freezable handling of every property
            // change still happens before the Active check.
            base.OnPropertyChanged(e);

            // This fires only when the effective value of Active actually changes, because WPF
            // calls OnPropertyChanged for value changes; setting Active to its current value
            // raises nothing. Handlers receive an empty EventArgs and must read Active themselves.
            if (e.Property.Name == "Active" && mActiveChanged != null)
            {
                mActiveChanged(this, new EventArgs());
            }
        }
    }
}
