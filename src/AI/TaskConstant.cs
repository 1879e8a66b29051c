/*
 * Defines the string keys that name errands a simulated person can be sent on, such as coffee,
 * meals, drinks, and visits to retail or a casino.
 */
namespace Game.AI
{
    public static class TaskConstant
    {
        public const string GO_GET_COFFEE = "go-get-coffee";
        public const string GO_GET_BREAKFAST = "go-get-breakfast";
        public const string GO_GET_LUNCH = "go-get-lunch";
        public const string GO_GET_DINNER = "go-get-dinner";
        public const string GO_GET_DRINK = "go-get-drink";
        public const string GO_VISIT_RETAIL = "go-visit-retail";
        public const string GO_VISIT_CASINO = "go-visit-casino";
        /// <summary>
        /// The after-event keys are different strings from their plain counterparts, so the key
        /// alone tells an after-event visit apart from an ordinary one.
        /// </summary>
        public const string GO_VISIT_CASINO_AFTER_EVENT = "go-visit-casino-afterevent";
        public const string GO_VISIT_RESTAURANT_AFTER_EVENT = "go-visit-restaurant-afterevent";
        public const string GO_VISIT_RETAIL_AFTER_EVENT = "go-visit-retail-afterevent";
        public const string GO_VISIT_PUB_AFTER_EVENT = "go-visit-pub-afterevent";
    }
}
