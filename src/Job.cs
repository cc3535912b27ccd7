/// <summary>
/// The player's role, chosen on the role screen: 1.学生 2.总监 3.经理.
/// </summary>
public enum Job
{
    Graduate,
    Director,
    Manager
}
