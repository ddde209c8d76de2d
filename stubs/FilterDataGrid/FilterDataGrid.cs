// Stand-in for the FilterDataGrid package (a DataGrid with column filters), which the registry
// does not serve: a plain DataGrid under the package's name, since RevitGrid calls nothing of its own.
namespace FilterDataGrid;

public class FilterDataGrid : System.Windows.Controls.DataGrid
{
}
