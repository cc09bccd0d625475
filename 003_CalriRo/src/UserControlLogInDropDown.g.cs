namespace CalriRo {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// UserControlLogInDropDown
    /// </summary>
    public partial class UserControlLogInDropDown : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 191 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Log_In_Panel_Full_Grid;
        
        #line default
        #line hidden
        
        
        #line 201 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Background_Elements;
        
        #line default
        #line hidden
        
        
        #line 210 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Background_Fill;
        
        #line default
        #line hidden
        
        
        #line 219 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Background_Border;
        
        #line default
        #line hidden
        
        
        #line 233 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Textfield_Input_Area;
        
        #line default
        #line hidden
        
        
        #line 250 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Textfield_Input_Background_Elements;
        
        #line default
        #line hidden
        
        
        #line 258 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Textfield_Input_Fill;
        
        #line default
        #line hidden
        
        
        #line 273 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Textfield_Input_Outline;
        
        #line default
        #line hidden
        
        
        #line 284 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Textfield_Input_Glow;
        
        #line default
        #line hidden
        
        
        #line 303 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Textfield_Input_For_Username;
        
        #line default
        #line hidden
        
        
        #line 320 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBox TextBoxUsername;
        
        #line default
        #line hidden
        
        
        #line 336 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Button ButtonClearUsername;
        
        #line default
        #line hidden
        
        
        #line 348 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock Username_Input_Label;
        
        #line default
        #line hidden
        
        
        #line 370 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Grid Textfield_Input_For_Password;
        
        #line default
        #line hidden
        
        
        #line 386 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.PasswordBox TextBoxPassword;
        
        #line default
        #line hidden
        
        
        #line 402 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Button ButtonClearPassword;
        
        #line default
        #line hidden
        
        
        #line 414 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock Password_Input_Label;
        
        #line default
        #line hidden
        
        
        #line 436 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock lblServerVersion;
        
        #line default
        #line hidden
        
        
        #line 470 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.CheckBox cbAutologin;
        
        #line default
        #line hidden
        
        
        #line 480 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock lblServerAddress;
        
        #line default
        #line hidden
        
        
        #line 501 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path Textfield_Input_Fill_Copy;
        
        #line default
        #line hidden
        
        
        #line 511 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Button ButtonLoginCancel;
        
        #line default
        #line hidden
        
        
        #line 527 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.Button ButtonLogin;
        
        #line default
        #line hidden
        
        
        #line 545 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock Log_In_Box_Title_Text;
        
        #line default
        #line hidden
        
        
        #line 571 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal Spinner LoginSpinner;
        
        #line default
        #line hidden
        
        
        #line 583 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock Log_In_Box_Title_Text_Copy;
        
        #line default
        #line hidden
        
        
        #line 602 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Shapes.Path LoginError_Marker;
        
        #line default
        #line hidden
        
        
        #line 612 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
        internal System.Windows.Controls.TextBlock LoginError_Message;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/CalriRo;component/view/usercontrols/usercontrollogindropdown.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 23 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(target)).Completed += new System.EventHandler(this.slideUpDoubleAnimationUsingKeyFrames_Completed);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 37 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            ((System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames)(target)).Completed += new System.EventHandler(this.slideDownDoubleAnimationUsingKeyFrames_Completed);
            
            #line default
            #line hidden
            return;
            case 3:
            this.Log_In_Panel_Full_Grid = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.Background_Elements = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.Background_Fill = ((System.Windows.Shapes.Path)(target));
            return;
            case 6:
            this.Background_Border = ((System.Windows.Shapes.Path)(target));
            return;
            case 7:
            this.Textfield_Input_Area = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.Textfield_Input_Background_Elements = ((System.Windows.Controls.Grid)(target));
            return;
            case 9:
            this.Textfield_Input_Fill = ((System.Windows.Shapes.Path)(target));
            return;
            case 10:
            this.Textfield_Input_Outline = ((System.Windows.Shapes.Path)(target));
            return;
            case 11:
            this.Textfield_Input_Glow = ((System.Windows.Shapes.Path)(target));
            return;
            case 12:
            this.Textfield_Input_For_Username = ((System.Windows.Controls.Grid)(target));
            return;
            case 13:
            this.TextBoxUsername = ((System.Windows.Controls.TextBox)(target));
            return;
            case 14:
            this.ButtonClearUsername = ((System.Windows.Controls.Button)(target));
            
            #line 340 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.ButtonClearUsername.Click += new System.Windows.RoutedEventHandler(this.ButtonClearUsername_Click);
            
            #line default
            #line hidden
            return;
            case 15:
            this.Username_Input_Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 16:
            this.Textfield_Input_For_Password = ((System.Windows.Controls.Grid)(target));
            return;
            case 17:
            this.TextBoxPassword = ((System.Windows.Controls.PasswordBox)(target));
            
            #line 406 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.TextBoxPassword.GotFocus += new System.Windows.RoutedEventHandler(this.TextBoxPassword_GotFocus);
            
            #line default
            #line hidden
            return;
            case 18:
            this.ButtonClearPassword = ((System.Windows.Controls.Button)(target));
            
            #line 418 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.ButtonClearPassword.Click += new System.Windows.RoutedEventHandler(this.ButtonClearPassword_Click);
            
            #line default
            #line hidden
            return;
            case 19:
            this.Password_Input_Label = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 20:
            this.lblServerVersion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 21:
            this.cbAutologin = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 22:
            this.lblServerAddress = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 23:
            this.Textfield_Input_Fill_Copy = ((System.Windows.Shapes.Path)(target));
            return;
            case 24:
            this.ButtonLoginCancel = ((System.Windows.Controls.Button)(target));
            
            #line 520 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.ButtonLoginCancel.Click += new System.Windows.RoutedEventHandler(this.ButtonLoginCancel_Click);
            
            #line default
            #line hidden
            return;
            case 25:
            this.ButtonLogin = ((System.Windows.Controls.Button)(target));
            
            #line 533 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.ButtonLogin.Click += new System.Windows.RoutedEventHandler(this.ButtonLogin_Click);
            
            #line default
            #line hidden
            return;
            case 26:
            this.Log_In_Box_Title_Text = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 27:
            this.LoginSpinner = ((Spinner)(target));
            return;
            case 28:
            this.Log_In_Box_Title_Text_Copy = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 29:
            this.LoginError_Marker = ((System.Windows.Shapes.Path)(target));
            return;
            case 30:
            this.LoginError_Message = ((System.Windows.Controls.TextBlock)(target));
            
            #line 618 "..\..\..\..\..\Resources\Plugin-GaldeviaOfficeSuite.Outlook2010-9.0\View\UserControls\UserControlLogInDropDown.xaml"
            this.LoginError_Message.TargetUpdated += new System.EventHandler<System.Windows.Data.DataTransferEventArgs>(this.LoginError_Message_TargetUpdated);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}
