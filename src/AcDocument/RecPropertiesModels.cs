/*
 * Per-model and per-version settings containers that add no members. Each behaves exactly like
 * RecProperties, including its decimal-string GetString, and only the runtime type tells them
 * apart.
 */
namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    // 機種・版ごとの設定値クラス（CSV出力で機種に合わせて作られる）

    public class RecPropertiesCommonNu003 : RecProperties { }
    public class RecPropertiesCommonNu004 : RecProperties { }
    public class RecPropertiesCommonNu005 : RecProperties { }

    public class RecPropertiesEu101V13x : RecProperties { }
    public class RecPropertiesEu101V14x : RecProperties { }
    public class RecPropertiesEu101V15x : RecProperties { }
    public class RecPropertiesEu201V13x : RecProperties { }
    public class RecPropertiesEu201V14x : RecProperties { }
    public class RecPropertiesEu201V15x : RecProperties { }
    public class RecPropertiesEu301V13x : RecProperties { }
    public class RecPropertiesEu301V14x : RecProperties { }
    public class RecPropertiesEu301V15x : RecProperties { }
}
