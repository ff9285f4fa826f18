using System.Collections.Generic;

namespace CalbeVo
{
    /// <summary>
    /// Rappresenta una row della sezione UI.
    /// Su una row devono esserci da 1 a n raws che rappresentano i control.
    /// Per applicare lo stile grid logicamente relativo alla row (alla classe css RowFlexTemplate), bisogna definire il valore di
    /// grid column su ognuna delle proprietà delle raws (le proprietà delle raws di tipo rowCOlumnDefinition).
    /// </summary>
    public class RowUI
    {
        /// <summary>
        /// All four columns start non-null, so code reading a new row never sees null columns.
        /// </summary>
        public RowUI()
        {
            this.Column1 = new RowColumnDefinition();
            this.Column2 = new RowColumnDefinition();
            this.Column3 = new RowColumnDefinition();
            this.Column4 = new RowColumnDefinition();
        }

        /// <summary>
        /// Deep-copies each column. A null column in the source becomes an empty one, so the copy
        /// never has null columns.
        /// </summary>
        public RowUI(RowUI row)
            : this()
        {
            this.Column1 = new RowColumnDefinition(row.Column1 ?? new RowColumnDefinition());
            this.Column2 = new RowColumnDefinition(row.Column2 ?? new RowColumnDefinition());
            this.Column3 = new RowColumnDefinition(row.Column3 ?? new RowColumnDefinition());
            this.Column4 = new RowColumnDefinition(row.Column4 ?? new RowColumnDefinition());
        }

        /// <summary>
        /// Overwrites the defaults with the arguments, so null arguments leave null columns.
        /// </summary>
        public RowUI(RowColumnDefinition column1, RowColumnDefinition column2, RowColumnDefinition column3, RowColumnDefinition column4)
            : this()
        {
            this.Column1 = column1;
            this.Column2 = column2;
            this.Column3 = column3;
            this.Column4 = column4;
        }

        /// <summary>
        /// Raw effettiva dove inserire i controls.
        /// </summary>
        public RowColumnDefinition Column1 { get; set; }

        /// <summary>
        /// Raw effettiva dove inserire i controls.
        /// </summary>
        public RowColumnDefinition Column2 { get; set; }

        /// <summary>
        /// Raw effettiva dove inserire i controls.
        /// </summary>
        public RowColumnDefinition Column3 { get; set; }

        /// <summary>
        /// Raw effettiva dove inserire i controls.
        /// </summary>
        public RowColumnDefinition Column4 { get; set; }
    }

    /// <summary>
    /// One column of a row: its width and the controls it holds.
    /// </summary>
    public class RowColumnDefinition
    {
        public RowColumnDefinition()
        {
            ListReferencedComponent = new List<long>();
            Objects = new List<BaseUIObject>();
        }

        /// <summary>
        /// Deep copy: new lists, and each object cloned through the BaseUIObject copy constructor.
        /// Throws if the source lists are null.
        /// </summary>
        public RowColumnDefinition(RowColumnDefinition column)
            : this()
        {
            WidthProperty = column.WidthProperty;
            ListReferencedComponent = new List<long>(column.ListReferencedComponent);

            foreach (BaseUIObject item in column.Objects)
            {
                Objects.Add(new BaseUIObject(item));
            }
        }

        /// <summary>
        /// Keeps the given lists by reference; null arguments replace the empty defaults.
        /// </summary>
        public RowColumnDefinition(string widthProperty, List<long> listReferencedComponent, List<BaseUIObject> objects)
            : this()
        {
            WidthProperty = widthProperty;
            ListReferencedComponent = listReferencedComponent;
            Objects = objects;
        }

        /// <summary>
        /// Indica la misura con cui visualizzare la raw
        /// E' un esempio di valore: 2*
        /// </summary>
        public string WidthProperty { get; set; }

        /// <summary>
        /// Lista dei control figli associati alla raw
        /// </summary>
        public List<long> ListReferencedComponent { get; set; }

        /// <summary>
        /// Lista dei control figli associati alla raw
        /// </summary>
        public List<BaseUIObject> Objects { get; set; }
    }
}
