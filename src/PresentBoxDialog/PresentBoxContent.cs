/*
 * Plain scroll-view content type listing TblPresentBox rows, adding no behaviour.
 */
using JALNEDOR;

public class PresentBoxContent : ContentBase<TblPresentBox> { }
