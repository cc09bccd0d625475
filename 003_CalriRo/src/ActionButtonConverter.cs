/*
 * Maps an ActionType value to the localized caption for an action button by looking up a string
 * key in the ResourceStrings dictionary of UserControlMain.GetInstance(). Conversion works in one
 * direction only.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Data;
namespace CalriRo
{
    public class ActionButtonConverter : IValueConverter
    {
        #region Interface Methods - IValueConverter

        static ActionButtonConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value is ActionType)
                {
                    ActionType item = (ActionType)value;

                    switch (item)
                    {
                        case ActionType.Update:
                            return UserControlMain.GetInstance().ResourceStrings["String_ActionButtonUpdate"].ToString();
                        case ActionType.Add:
                            return UserControlMain.GetInstance().ResourceStrings["String_ActionButtonAdd"].ToString();
                        case ActionType.Upload:
                            return UserControlMain.GetInstance().ResourceStrings["String_ActionButtonUpload"].ToString();
                    }
                }
            }
            // A null value, a value that is not an ActionType, or any ActionType other than
            // Update, Add or Upload all reach this line and get the OK caption.
            return UserControlMain.GetInstance().ResourceStrings["String_ButtonOk"].ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue means a two-way binding never writes a caption back to its
            // source.
            return DependencyProperty.UnsetValue;
        } 
        #endregion
    }
}
