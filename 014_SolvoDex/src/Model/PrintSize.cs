using System.Windows;

namespace SolvoDex.Model
{
    /// <summary>
    /// A size a page can be printed at: a paper of a standard, a custom size, the file's own size
    /// or one fitted to the roll.
    /// </summary>
    public class PrintSize
    {
        public enum EType
        {
            REAL,
            CUSTOM,
            FILE,
            BASE,
            HALF,
            FIT_TO_ROLL,
            FIT_TO_ROLL_H,
            FIT_TO_ROLL_V
        }

        public PrintSize(string name, Paper.PaperStandard standard, double widthMM, double heightMM, EType type)
        {
            Name = name;
            Standard = standard;
            SizeMM = new Size(widthMM, heightMM);
            Type = type;
        }

        public string Name { get; set; }
        public Paper.PaperStandard Standard { get; set; }
        public Size SizeMM { get; set; }
        public EType Type { get; set; }
    }
}
