public enum UINoticeType
{
    Achieve,
    Building,
    Extra,
    Hor,
    Item,
    Notice,
    Order,
    OrderOpen,
    Present,
    Stamp,
    Summon,
    Unit,
}
