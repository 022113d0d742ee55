/*
 * Empty RecProperties subclasses for the NU models, one per version series. They store and convert
 * values exactly as the base class does and differ only in type.
 */
namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    // NU 機種・版ごとの設定値クラス（CSV出力で機種に合わせて作られる）

    public class RecPropertiesNu101V13x : RecProperties { }
    public class RecPropertiesNu101V14x : RecProperties { }
    public class RecPropertiesNu101V15x : RecProperties { }
    public class RecPropertiesNu201V13x : RecProperties { }
    public class RecPropertiesNu201V14x : RecProperties { }
    public class RecPropertiesNu201V15x : RecProperties { }
    public class RecPropertiesNu300V13x : RecProperties { }
    public class RecPropertiesNu300V14x : RecProperties { }
    public class RecPropertiesNu300V15x : RecProperties { }
    public class RecPropertiesNu301V13x : RecProperties { }
    public class RecPropertiesNu301V14x : RecProperties { }
    public class RecPropertiesNu301V15x : RecProperties { }
}
