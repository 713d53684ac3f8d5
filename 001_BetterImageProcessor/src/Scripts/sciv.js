// ScrollCellIntoView: scrolls the cell at cellIndex, counted over the table's rows in order,
// into view.
function scrollCellIntoView(tableId, cellIndex) {
    var table = document.getElementById(tableId);
    if (!table) return;
    var index = parseInt(cellIndex, 10);
    for (var r = 0; r < table.rows.length; r++) {
        var cells = table.rows[r].cells;
        if (index < cells.length) {
            cells[index].scrollIntoView();
            return;
        }
        index -= cells.length;
    }
}
