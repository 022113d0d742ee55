/*
 * Empty RecProperties subclasses, three version series for each of three models, with storage and
 * conversion inherited unchanged from the base class.
 */
namespace Lorvolin.Bus.AdminConsole.AcDocument
{
    // NX310/NX410/NX510（ADL 搭載機）の版ごとの設定値クラス（CSV出力で機種に合わせて作られる）

    public class RecPropertiesNx310V11x : RecProperties { }
    public class RecPropertiesNx310V12x : RecProperties { }
    public class RecPropertiesNx310V13x : RecProperties { }
    public class RecPropertiesNx410V11x : RecProperties { }
    public class RecPropertiesNx410V12x : RecProperties { }
    public class RecPropertiesNx410V13x : RecProperties { }
    public class RecPropertiesNx510V11x : RecProperties { }
    public class RecPropertiesNx510V12x : RecProperties { }
    public class RecPropertiesNx510V13x : RecProperties { }
}
