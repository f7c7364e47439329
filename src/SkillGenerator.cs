public class SkillGenerator {
    private static SkillGenerator instance;
    public SkillGenerator() {
    }
    /// <summary>
    /// Builds the shared instance on first call and returns that same object afterwards.
    /// </summary>
    public static SkillGenerator GetInstance() {
        if (instance == null) {
            instance = new SkillGenerator();
        }
        return instance;
    }
    /// <summary>
    /// Each call returns a newly constructed SkillTree.
    /// </summary>
    public SkillTree Generator(int charIndex) {
        SkillTree tree = new SkillTree();
        return tree;
    }
}
