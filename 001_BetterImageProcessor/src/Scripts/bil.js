// ImageLink: opens the image in a new window of the image's size with the given title, centred
// on the screen or at left/top, and closed when it loses focus where autoClose is set. Returns
// false so that the link does not navigate.
function openImage(url, title, autoClose, autoCenter, left, top) {
    var image = new Image();
    image.onload = function () {
        var width = image.width, height = image.height;
        if (autoCenter) {
            left = Math.max(0, Math.round((screen.availWidth - width) / 2));
            top = Math.max(0, Math.round((screen.availHeight - height) / 2));
        }
        var win = window.open('', '_blank', 'width=' + width + ',height=' + height + ',left=' + left + ',top=' + top + ',resizable=yes');
        if (!win) return;
        var doc = win.document;
        doc.open();
        doc.write('<!DOCTYPE html><html><head><title></title></head><body style="margin:0"></body></html>');
        doc.close();
        doc.title = title;
        var shown = doc.createElement('img');
        shown.src = url;
        shown.alt = title;
        doc.body.appendChild(shown);
        if (autoClose) win.onblur = function () { win.close(); };
        win.focus();
    };
    image.src = url;
    return false;
}
