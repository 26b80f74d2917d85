using System.Windows.Forms;

namespace Taltevan.C3.BasicControls
{
    class DataGridCache1
    {

        // This is the method that supplies the cells with their values.
        private void dataGridView_CellValueNeeded(object sender,
        DataGridViewCellValueEventArgs e)
        {

            int columnIndex = e.ColumnIndex;
            int rowIndex = e.RowIndex;
            object value = null;
            e.Value = value;
        }

    }
}
