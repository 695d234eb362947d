using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;


namespace InputMgr
{
}
