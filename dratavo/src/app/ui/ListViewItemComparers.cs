/*
 * Sorts ListView rows by one column's displayed text, reading it as plain text, as a size, as a
 * date or as a boolean label. Each comparer reads SubItems at its column. The size and date
 * comparers fall back to a text comparison on a second column when their values tie. The
 * descending flag flips the sign of every non-zero result, including the result of the tie-break
 * comparer each one creates. Text comparisons ignore case and use the CDPLang culture.
 */
using System;
using System.Collections;

namespace dratavo.app.ui
{
  /// <summary>
  /// Use this comparer for compairing list items that include string as text.
  /// </summary>
  class ListViewItemComparerText : IComparer  
  {
    private int      _col;
    private int      _subSortTextCol;
    private bool     _allowSubSort;
    private bool     _desc;
    public ListViewItemComparerText( int column, int subSortTextCol, bool desc )
    {
      _col = column;
      _subSortTextCol = subSortTextCol;
      // Sub-sorting is allowed only for a different, non-negative column; the tie-break comparer
      // is built with -1, so it never sub-sorts again.
      _allowSubSort = column != subSortTextCol && subSortTextCol >= 0 ? true : false;
      _desc = desc;
    }
    public int Compare( Object x, Object y )  
    {
      string str_x = ((System.Windows.Forms.ListViewItem)x).SubItems[_col].Text;
      string str_y = ((System.Windows.Forms.ListViewItem)y).SubItems[_col].Text;
      // Case-insensitive under the CDPLang culture, so "apple" against "Banana" gives a negative
      // value, which becomes positive when _desc is set.
      int val = String.Compare( str_x, str_y, true, dratavo.arch.lang.CDPLang.GetCDPLang().CultureInfo);
      
      // Two items have same string.
      if( val == 0 && _allowSubSort )
      {
        // Break the tie via subSort by string.
        ListViewItemComparerText subSort = new ListViewItemComparerText( _subSortTextCol, -1, _desc );
        // The tie-break comparer was built with the same _desc, so its result is returned without
        // negating it again.
        return subSort.Compare( x, y );
      }
      else
      {
        // Reached on a non-tie, or on a tie with no sub-sort, where negating 0 still yields 0.
        if( _desc )
          val *= -1;
        return val;
      }
    }
  }

  /// <summary>
  /// Use this comparer for compairing list items that include sizes in kb.
  /// </summary>
  class ListViewItemComparerSizeKb : IComparer  
  {
    private int     _col;
    private int     _subSortTextCol;
    private bool    _desc;
    public ListViewItemComparerSizeKb( int column, int subSortTextCol, bool desc )
    {
      _col = column;
      _subSortTextCol = subSortTextCol;
      _desc = desc;
    }
    public int Compare( Object x, Object y )  
    {
      string str_x = ((System.Windows.Forms.ListViewItem)x).SubItems[_col].Text;
      string str_y = ((System.Windows.Forms.ListViewItem)y).SubItems[_col].Text;
      float val_x = 0;
      float val_y = 0;

      // Convert to float for compare.
      if( str_x != string.Empty )
      {
        try
        {
          // Only the token before the first space is parsed, so "1,024 KB" yields 1024, with the
          // thousands separator read by the CDPLang number format.
          val_x = float.Parse( str_x.Split(' ')[0], 
                               System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands, 
                               dratavo.arch.lang.CDPLang.GetCDPLang().NumberFormatInfo);
        }
        catch
        {
        }
      }
      // Empty or unparsable text counts as 0, so such rows sort together with real zero sizes.
      if( str_y != string.Empty )
      {
        try
        {
          val_y = float.Parse( str_y.Split(' ')[0], 
                               System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands, 
                               dratavo.arch.lang.CDPLang.GetCDPLang().NumberFormatInfo);
        }
        catch
        {
        }
      }

      if( val_x > val_y )
      {
        if( _desc == false )
          return 1;
        else
          return -1;
      }
      else if( val_x < val_y )
      {
        if( _desc == false )
          return -1;
        else
          return 1;
      }
      else
      {
        // Two items have same number first.
        // Break the tie by sorting on the sub-sort text column.
        ListViewItemComparerText subSort = new ListViewItemComparerText( _subSortTextCol, -1, _desc );
        // The tie path reads _subSortTextCol as a column index with no check, so the constructor
        // needs a valid column there.
        return subSort.Compare( x, y );
      }
    }
  }

  /// <summary>
  /// Use this comparer for compairing list items that include Dates.
  /// </summary>
  class ListViewItemComparerDate : IComparer  
  {
    private int     _col;
    private int     _subSortTextCol;
    private bool    _desc;
    public ListViewItemComparerDate( int column, int subSortTextCol, bool desc )
    {
      _col = column;
      _subSortTextCol = subSortTextCol;
      _desc = desc;
    }
    public int Compare( Object x, Object y )  
    {
      string str_x = ((System.Windows.Forms.ListViewItem)x).SubItems[_col].Text;
      string str_y = ((System.Windows.Forms.ListViewItem)y).SubItems[_col].Text;
      DateTime val_x = System.DateTime.MinValue;
      DateTime val_y = System.DateTime.MinValue;

      if( str_x != string.Empty )
      {
        try
        {
          // DateTime.Parse with no culture argument uses the current thread culture, not the
          // CDPLang culture used for text.
          val_x = DateTime.Parse( str_x );
        }
        catch
        {
        }
      }
      // Empty or unparsable dates stay at DateTime.MinValue, so they come before every real date
      // in ascending order.
      if( str_y != string.Empty )
      {
        try
        {
          val_y = DateTime.Parse( str_y );
        }
        catch
        {
        }
      }
      int compareVal = DateTime.Compare( val_x, val_y ); 
      if( compareVal != 0 )
      {
        if( _desc )
          compareVal *= -1;
        return compareVal;
      }

      // Two items have same Date first, need discern between them via subSort.
      ListViewItemComparerText subSort = new ListViewItemComparerText( _subSortTextCol, -1, _desc );
      return subSort.Compare( x, y );
    }
  }

  /// <summary>
  /// Use this comparer for compairing list items that include bool values.
  /// </summary>
  class ListViewItemComparerBool : IComparer  
  {
    private int      _col;
    private int      _subSortTextCol;
    private bool     _desc;
    public ListViewItemComparerBool( int column, int subSortTextCol, bool desc )
    {
      _col = column;
      _subSortTextCol = subSortTextCol;
      _desc = desc;
    }
    public int Compare( Object x, Object y )  
    {
      // Compares the displayed labels as text, such as "True" against "False", and sub-sorts on
      // the second column when the labels match.
      ListViewItemComparerText subSort = new ListViewItemComparerText( _col, _subSortTextCol, _desc );
      return subSort.Compare( x, y );
    }
  }
}
