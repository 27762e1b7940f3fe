/*
 * Adds an item at the front of a list and ignores a null list; for [a, b], adding c gives [c, a,
 * b].
 */
using MiveRex.WinLssInventory.JsonTemplates;
using DevExpress.XamarinForms.DataGrid;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;

namespace MiveRex.WinLssInventory.Helpers
{
    public class Utils
    {
        public static void Add<T>(IList<T> list, T item)
        {
            if (list == null)
                return;

            // On an empty list, Add and Insert at 0 give the same result.
            if (list.Count == 0)
            {
                list.Add(item);
            }
            else
            {
                list.Insert(0, item);
            }
        }
    }
}
