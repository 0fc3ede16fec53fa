/*
 * Scroll-view content type listing the PresentData rewards inside one present.
 */
using JALNEDOR;

public class PresentBoxRewardContent : ContentBase<PresentData> { }
