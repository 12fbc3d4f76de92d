namespace renvevex
{
}
