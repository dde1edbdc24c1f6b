// The game's UI namespace: the quest and ranking list views name it in a using, with nothing of it left in the tree.
namespace UI
{
}
