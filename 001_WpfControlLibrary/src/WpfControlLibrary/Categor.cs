namespace WpfControlLibrary
{
    /// <summary>
    /// Категория экзамена; имя значения совпадает с task_type в таблице task
    /// </summary>
    public enum Categor
    {
        AB,
        CD
    }
}
