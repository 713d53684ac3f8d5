// SaveElementScroll: keeps an element's scroll position in the hidden fields
// __{id}ScrollPosX and __{id}ScrollPosY, and restores it from them on load, so that it
// survives a postback.
function SSE(id) {
    var element = document.getElementById(id);
    var fieldX = document.getElementById('__' + id + 'ScrollPosX') || document.getElementsByName('__' + id + 'ScrollPosX')[0];
    var fieldY = document.getElementById('__' + id + 'ScrollPosY') || document.getElementsByName('__' + id + 'ScrollPosY')[0];
    if (!element || !fieldX || !fieldY) return;
    var restore = function () {
        element.scrollLeft = parseInt(fieldX.value, 10) || 0;
        element.scrollTop = parseInt(fieldY.value, 10) || 0;
    };
    if (window.addEventListener) window.addEventListener('load', restore, false);
    else window.attachEvent('onload', restore);
    element.onscroll = function () {
        fieldX.value = element.scrollLeft;
        fieldY.value = element.scrollTop;
    };
}
