public enum TutorialType
{
    Bed,
    Blacksmith,
    Dojo,
    Dungeon,
    Fishing,
    Lesson,
    Mine,
    Survival,
    Wood,
    Skip,
    Resource,
    Energy,
}
