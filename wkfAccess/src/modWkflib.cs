namespace modWkflib
{
    /// <summary>
    /// Key generator codes (the entity type code of the next-ID counter) of the workflow definition objects.
    /// </summary>
    internal enum ObjectIdResource
    {
        okWkfSwitch = -6,
        okWkfActivity = -7,
        okWkfActivityParameterValue = -20,
        okWkfActivityPropertyValue = -23,
        okWkfProcessParameter = -24,
    }
}
