-- Stand-in for the backup appliance's database (used by the CDPClientCore stand-in): the tables
-- the SQL in dratavo names, plus the ones the library functions need. Idempotent.
CREATE TABLE IF NOT EXISTS policy (
  policyId bigserial PRIMARY KEY, name text NOT NULL UNIQUE, description text NOT NULL DEFAULT '',
  isDefault boolean NOT NULL DEFAULT false,
  remoteAccessEnabled boolean NOT NULL DEFAULT true, remoteShareEnabled boolean NOT NULL DEFAULT true,
  offsiteStorageEnabled boolean NOT NULL DEFAULT true, localManagementEnabled boolean NOT NULL DEFAULT true,
  localQuota bigint NOT NULL, offsiteQuota bigint NOT NULL,
  revisionLimit integer NOT NULL DEFAULT 100, priority integer NOT NULL DEFAULT 100,
  backupExclusionFilter text NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS owner (
  ownerId bigserial PRIMARY KEY, name text NOT NULL, description text, email text,
  policyId bigint NULL REFERENCES policy ON DELETE SET NULL,
  ownerParent bigint NULL REFERENCES owner ON DELETE SET NULL,
  cookie text NULL);
DO $$ BEGIN IF to_regclass('owner_name') IS NULL THEN CREATE UNIQUE INDEX owner_name ON owner (lower(name)); END IF; END $$;
CREATE TABLE IF NOT EXISTS directory (
  directoryId bigserial PRIMARY KEY, parentId bigint NULL REFERENCES directory ON DELETE CASCADE,
  ownerId bigint NOT NULL REFERENCES owner ON DELETE CASCADE, name text NOT NULL,
  offsite boolean NOT NULL DEFAULT false,
  created timestamp NULL, isStream boolean NOT NULL DEFAULT false);
CREATE TABLE IF NOT EXISTS file (
  fileId bigserial PRIMARY KEY, directoryId bigint NOT NULL REFERENCES directory ON DELETE CASCADE,
  ownerId bigint NOT NULL REFERENCES owner ON DELETE CASCADE, name text NOT NULL,
  parentRevision bigint NULL,
  localDeleted boolean NOT NULL DEFAULT false);
CREATE TABLE IF NOT EXISTS revision (
  revisionId bigserial PRIMARY KEY, fileId bigint NOT NULL REFERENCES file ON DELETE CASCADE,
  fileSize bigint NOT NULL, physicalSize bigint NOT NULL,
  modified bigint NOT NULL, createdTime bigint, accessedTime bigint,
  attributes text NOT NULL,
  backupType smallint NOT NULL DEFAULT 0, blockSize integer NOT NULL DEFAULT 0, flags smallint NOT NULL DEFAULT 0,
  childId bigint NOT NULL DEFAULT 0, blocksCount integer NOT NULL DEFAULT 0,
  content bytea);
CREATE TABLE IF NOT EXISTS pOwner (pOwnerId bigserial PRIMARY KEY, name text NOT NULL);
CREATE TABLE IF NOT EXISTS pFile (pFileId bigserial PRIMARY KEY, pOwnerId bigint NOT NULL REFERENCES pOwner ON DELETE CASCADE,
  name text NOT NULL, fileSize bigint NOT NULL);
CREATE TABLE IF NOT EXISTS policy_root (policyId bigint REFERENCES policy ON DELETE CASCADE, seq int, ownerFlags text,
  folderPathName text, fileNamePattern text, dataType bigint, backupType smallint, isExclusion boolean,
  isActive boolean, application text);
CREATE TABLE IF NOT EXISTS policy_application (policyId bigint REFERENCES policy ON DELETE CASCADE, seq int, appId text,
  version text, grp text, description text, isOffsite boolean, data bytea);
CREATE TABLE IF NOT EXISTS backup_entry (ownerId bigint REFERENCES owner ON DELETE CASCADE, folderPathName text,
  fileNamePattern text, dataType bigint, backupType smallint, isExclusion boolean, isActive boolean,
  policyId bigint NOT NULL DEFAULT 0, application text NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS client_application (ownerId bigint REFERENCES owner ON DELETE CASCADE, seq int, appId text,
  version text, grp text, description text, isOffsite boolean, data bytea);
CREATE TABLE IF NOT EXISTS offsite_mark (ownerId bigint REFERENCES owner ON DELETE CASCADE, path text);
CREATE TABLE IF NOT EXISTS appliance_setting (key text PRIMARY KEY, value bytea);

INSERT INTO policy (name, description, isDefault, localQuota, offsiteQuota)
  SELECT 'Default Policy', 'Default Policy', true, 85899345920, 85899345920
  WHERE NOT EXISTS (SELECT 1 FROM policy WHERE isDefault OR name = 'Default Policy');
